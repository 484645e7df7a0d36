/*
 * Page code-behind that binds its injected view model and, each time it appears, sets a
 * transparent status bar and turns off iOS safe-area insets.
 */
using BarcodeScanning;
using GarriTix.ViewModels.PointShop;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class BarcodeView : BaseContentPage
{
    public BarcodeView(BarcodeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        StatusbarBackgroundColor = AppColors.TransparentColor;
        base.OnAppearing();
        
        // With safe area off, iOS lays the page content out under the status bar and notch instead
        // of insetting it.
        On<iOS>().SetUseSafeArea(false);
    }
}
