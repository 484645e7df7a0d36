/*
 * Page for entering a code: binds the injected view model, makes the code entry capitalize input,
 * and hands the view model this page's top menu.
 */
using GarriTix.ViewModels.PointShop;
using Microsoft.Maui;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class ScannerView : BaseContentPage
{
    public ScannerView(ScannerViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // Each typed character is capitalized, so codes go in as upper case.
        BrivanoCodeEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
        OverrideBackButtonBehaviour = false;
        BindingContext = vm;
        if (BindingContext != null)
        {
            ((ScannerViewModel)BindingContext).TopMenu = TopMenu;
        }
    }
}
