/*
 * Settings page that takes its view model through the constructor, binds to it, and tints the
 * status bar like the page background.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class ChildProfileEventView : BaseContentPage
{
    public ChildProfileEventView(ChildProfileEventViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
