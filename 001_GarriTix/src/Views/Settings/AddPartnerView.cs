/*
 * Sets up the add-partner settings page: it loads the XAML layout, binds the given view model for
 * data binding, and colours the status bar with the shared page background.
 */
using GarriTix.Resources.Translations;
using GarriTix.ViewModels;
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;
using EvriLia.Shared.Validations;

namespace GarriTix.Views.Settings;
public partial class AddPartnerView : BaseContentPage
{
    public AddPartnerView(AddPartnerViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
    }
}
