/*
 * Builds the XAML page, binds it to the supplied settings view model, and sets
 * StatusbarBackgroundColor to the page background color.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class PregnancyView : BaseContentPage
{
    public PregnancyView(PregnancyViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
