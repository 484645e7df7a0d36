/*
 * Builds a settings page bound to the given view model, with the status bar colored like the page
 * background.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class ChildView : BaseContentPage
{
    public ChildView(ChildViewModel vm)
    {
        // Builds the page's markup-defined controls before the binding context is set on them.
        InitializeComponent();

        BindingContext = vm;

        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
