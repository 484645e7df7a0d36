using GarriTix.ViewModels.Story;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Maui.Views;
using GarriTix.Services.ApiService.Models;
using System.Collections.ObjectModel;
using System.Linq;
using CollectionView = Microsoft.Maui.Controls.CollectionView;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    public StoryView(StoryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        SubscribeToScrollToTopMessage();
        OverrideBackButtonBehaviour = false;
    }

    public override void ScrollToTopAction()
    {
        try
        {
            // The cast assumes ItemsSource is an ObservableCollection<StoryItem>. A null source or
            // any other collection type throws here and falls into the catch, so the page only
            // logs and does not crash.
            var first = ((ObservableCollection<StoryItem>)NewsListView.ItemsSource).FirstOrDefault();
            if (first != null)
            {
                // This passes ScrollToPosition.End for the first item, so that item is aligned
                // with the end of the viewport, not its start.
                NewsListView.ScrollTo(first, ScrollToPosition.End, animate: true);
            }
        }
        catch
        {
            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("Failed to scroll Story feed to top");
        }
    }

    protected override void OnAppearing()
    {
        if (NewsListView != null)
        {
            // Clearing the selection on every appearance lets the same entry raise a selection
            // change again when it is tapped after navigating back.
            NewsListView.SelectedItem = null;
        }

        if (ArticleFeed != null)
        {
            ArticleFeed.SelectedItem = null;
        }

        base.OnAppearing();
    }
}
