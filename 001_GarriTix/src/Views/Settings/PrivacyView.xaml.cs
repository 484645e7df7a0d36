// Code-behind of PrivacyView: who may read the family's posts and whether comments and likes are allowed.
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class PrivacyView : BaseContentPage
{
    public PrivacyView(PrivacyViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
