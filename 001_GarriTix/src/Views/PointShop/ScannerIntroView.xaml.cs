/*
 * Code-behind for a page that loads its XAML layout, binds to the view model passed to its
 * constructor, and colours its status bar.
 */
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.PointShop;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class ScannerIntroView : BaseContentPage
{
    public ScannerIntroView(ScannerIntroViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // Gives the status bar the same colour as the page background.
        this.StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
