/*
 * Code-behind for a settings menu page: it builds the XAML, binds the injected view model, colours
 * the status bar, subscribes to scroll-to-top messages, and overrides ScrollToTopAction to animate
 * the scroll view back to its origin.
 */
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
using GarriTix.ViewModels.Settings;
using Microsoft.Maui.Controls.Xaml;

namespace GarriTix.Views.Settings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HamburgerMenuView : BaseContentPage
{
    public HamburgerMenuView(HamburgerMenuViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        StatusbarBackgroundColor = AppColors.PageBackgroundColor;

        //Required for Scroll to top when navigate back to root.
        SubscribeToScrollToTopMessage();

        OverrideBackButtonBehaviour = false;
    }

    //Scroll to top
    public override void ScrollToTopAction()
    {
        // The scroll call's task isn't awaited, so the animated scroll runs without blocking the
        // caller.
        if (TheScrollView is not null)
            TheScrollView.ScrollToAsync(0, 0, true);
    }
}
