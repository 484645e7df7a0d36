/*
 * Settings page that receives its view model through the constructor, binds to it, and gives the
 * status bar the page background colour.
 */
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class CalculateDueDateView : BaseContentPage
{
    public CalculateDueDateView(CalculateDueDateViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
