/*
 * Base page for templated, multi-step content. While the page is shown it listens for
 * TmTemplateNavigateMessage, plays an animation and resets the scroll to the top. The back button
 * first steps back inside the template, then falls back to the view model. A swipe hides the soft
 * keyboard of an entry.
 */
using System;
using System.Linq;
using System.Threading;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.Views;

public interface ITemplateBaseContentPage
{
    TmTemplatedContentPresenter? BaseTemplatedContentPresenterControl { get; set; }

    ScrollView? BaseScrollControl { get; set; }
}

public class TemplateBaseContentPage : BaseContentPage, ITemplateBaseContentPage
{
    public TmTemplatedContentPresenter? BaseTemplatedContentPresenterControl { get; set; }

    public ScrollView? BaseScrollControl { get; set; }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Registration is keyed by this page, and the unregister in OnNavigatingFrom lets the page
        // register again on its next visit.
        WeakReferenceMessenger.Default.Register<TmTemplateNavigateMessage>(this, async (_, m) =>
        {
            if (BaseScrollControl != null)
            {
                await AnimationHelpers.FakeNavigate(BaseScrollControl, m.Value);
                // Jumps to the top without animation, so the new step starts from the top.
                await BaseScrollControl.ScrollToAsync(0, 0, false);
            }
        });
        base.OnNavigatedTo(args);
    }

    protected override void OnNavigatingFrom(NavigatingFromEventArgs args)
    {
        WeakReferenceMessenger.Default.Unregister<TmTemplateNavigateMessage>(this);
        base.OnNavigatingFrom(args);
    }

    protected override bool OnBackButtonPressed()
    {
        if (BindingContext != null)
        {
            // For example, with CurrentIndex 2 the template moves back to step 1 and the page
            // stays.
            if (BindingContext is ITemplateBaseViewModel templateVm && templateVm.CurrentIndex > 0)
            {
                templateVm.TemplateSwipeBackCommand.Execute(false);
                // Handled here, so the platform does not go back a second time.
                return true;
            }
        }

        if (BindingContext != null)
        {
            (BindingContext as BaseViewModel)?.GoBack();
        }

        // With a BindingContext, GoBack counts as handled; without one, false leaves the back
        // press to the platform.
        return BindingContext != null;
    }

    public void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
    {
        try
        {
            // Only the first child of the template's "HostGrid" is searched, and only if it is a
            // VerticalStackLayout.
            var parentGrid = BaseTemplatedContentPresenterControl?.FindByName("HostGrid") as Grid;
            if (parentGrid != null && parentGrid.Children.First() is VerticalStackLayout layout)
            {
                foreach (var view in layout.Children)
                {
                    // The exact type is compared, so subclasses of TmEntry are not matched.
                    if (view.GetType() == typeof(TmEntry) &&
                        ((TmEntry)view).EntryControl.IsSoftKeyboardShowing())
                    {
                        ((TmEntry)view).EntryControl.HideKeyboardAsync(CancellationToken.None);
                        // Stops at the first entry whose keyboard is showing.
                        return;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
