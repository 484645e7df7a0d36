/*
 * Loads the page's XAML layout, binds it to the view model passed into the constructor, and sets
 * the status bar to the theme's primary colour.
 */
using GarriTix.ViewModels.PointShop;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Views.PointShop;

public partial class ScannerIntroCampaignView : EvriLia.Maui.Views.BaseContentPage
{
    public ScannerIntroCampaignView(ScannerIntroCampaignViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm; 
        StatusbarBackgroundColor = AppColors.Primary500Color;
    }
}
