// Code-behind of WelcomeView: the entry page offering to join or to log in.
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.OnBoarding;

public partial class WelcomeView : BaseContentPage
{
    public WelcomeView(WelcomeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
