/*
 * Builds the profile settings page from its XAML, binds the injected view model, and sets the
 * status bar color.
 */
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class YourProfileView : BaseContentPage
{
	public YourProfileView(YourProfileViewModel vm)
    {
        InitializeComponent();

        // Set after InitializeComponent so the XAML bindings resolve against this view model.
        BindingContext = vm;

        StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
    }
}
