/*
 * Base page for the app's views. Its constructor hides navigation bars and back-button chrome. It
 * routes hardware back presses and appearing, disappearing and navigated-to events to a
 * BaseViewModel binding context. On each appearance it picks a status bar content style from the
 * configured background colour. Pages opt in to scroll-to-top messages by calling
 * SubscribeToScrollToTopMessage and overriding ScrollToTopAction.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.ViewModels;
using Page = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using iOS = Microsoft.Maui.Controls.PlatformConfiguration.iOS;

namespace EvriLia.Maui.Views;

public class BaseContentPage : ContentPage
{
	/// <summary>
	/// OnAppearing reads this on every appearance and compares it to theme colours by hex string,
	/// so changes take effect the next time the page appears.
	/// </summary>
	public Color StatusbarBackgroundColor { get; set; } = AppColors.StatusbarBackgroundColor;

	/// <summary>
	/// When false, back presses skip the view model and fall through to the platform default.
	/// </summary>
	public  bool OverrideBackButtonBehaviour { get; set; } = true;

	public BaseContentPage()
	{
		NavigationPage.SetBackButtonTitle(this, "");
		NavigationPage.SetHasNavigationBar(this, false);
		Shell.SetNavBarIsVisible(this, false);
		Shell.SetBackButtonBehavior(this, new BackButtonBehavior {IsVisible = false });
		HideSoftInputOnTapped = true;
#pragma warning disable CTK020
		On<iOS>().SetUseSafeArea(true);
#pragma warning restore CTK020
	}

	~BaseContentPage()
    {
        DestructViewDone();
    }

    public void DestructViewDone()
	{
	}

	public void SubscribeToScrollToTopMessage()
	{
		// The messenger registers this page as recipient, so calling this twice on one page is
		// rejected. A message acts only when its value equals the page's full runtime type name,
		// so only instances of that exact subclass scroll.
		WeakReferenceMessenger.Default.Register<TmScrollTabularPageToTopMessage>(this, (_, m) =>
		{
			if (m.Value == GetType().ToString())
			{
				ScrollToTopAction();
			}
		});
    }

	public virtual void ScrollToTopAction()
	{
	}

	protected override bool OnBackButtonPressed()
	{
		// Returning true marks the press as handled, so the view model's GoBack alone decides
		// navigation.
		if (OverrideBackButtonBehaviour && BindingContext != null)
        {
			if (BindingContext is BaseViewModel vm)
			{
				vm.GoBack();
                return true;
            }
        }

		return base.OnBackButtonPressed();
	}

	protected override async void OnAppearing()
	{
		// Colours in neither list keep false. For example, Gray100 gives LightContent, while White
		// or any unlisted colour gives DarkContent.
		bool isDarkTextColor = default;

		if (StatusbarBackgroundColor.ToHex() == AppColors.Gray000Color.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.Gray100Color.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.Gray500Color.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.Primary200Color.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.Primary500Color.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.TransparentColor.ToHex())
		{
			isDarkTextColor = true;
		}

		if (StatusbarBackgroundColor.ToHex() == AppColors.WhiteColor.ToHex() ||
		    StatusbarBackgroundColor.ToHex() == AppColors.Beige200Color.ToHex())
		{
			isDarkTextColor = false;
		}

		if (isDarkTextColor)
		{
			// Removing the previous behaviour first keeps repeated appearances from stacking
			// status bar behaviours.
			Behaviors.Remove(Behaviors.FirstOrDefault(x => x.GetType() == typeof(StatusBarBehavior)));
            Behaviors.Add(new StatusBarBehavior
            {
				StatusBarColor = StatusbarBackgroundColor,
				StatusBarStyle = StatusBarStyle.LightContent
			});
		}
		else
		{
            Behaviors.Remove(Behaviors.FirstOrDefault(x => x.GetType() == typeof(StatusBarBehavior)));
            Behaviors.Add(new StatusBarBehavior
            {
                StatusBarColor = StatusbarBackgroundColor,
                StatusBarStyle = StatusBarStyle.DarkContent
            });
		}

		if (BindingContext is BaseViewModel appearingVm)
		{
			// The async hook finishes before the sync OnAppearing is queued on the main thread; a
			// non-BaseViewModel context skips both hooks.
			await appearingVm.OnAppearingAsync();
			MainThread.BeginInvokeOnMainThread(() => { (BindingContext as BaseViewModel)?.OnAppearing(); });
		}

		// Because the method awaits first, base.OnAppearing runs only after the view model's async
		// hook completes.
		base.OnAppearing();
	}

	protected override async void OnDisappearing()
	{
		// Here the base call runs before the view model hooks, the reverse of the order in
		// OnAppearing.
		base.OnDisappearing();
		if (BindingContext is BaseViewModel disappearingVm)
		{
			await disappearingVm.OnDisappearingAsync();
			// BindingContext is read again when the dispatched action runs, so a context replaced
			// in the meantime receives the call instead.
			MainThread.BeginInvokeOnMainThread(() => { (BindingContext as BaseViewModel)?.OnDisappearing(); });
		}
	}

	protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        // A context that is not a BaseViewModel gets no navigated-to notification.
        if (BindingContext != null)
        {
            (BindingContext as BaseViewModel)?.OnNavigatedTo(args);
        }
    }
}
