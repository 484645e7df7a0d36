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

    (int First, int Last) _visible = (-1, -1);

    // A CollectionView reports the visible range when it scrolls; each item that comes into view is
    // handed to the view model as an appearing item, which loads the next page near the end.
    private void OnNewsListScrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        var items = (ObservableCollection<StoryItem>)NewsListView.ItemsSource;
        for (var i = e.FirstVisibleItemIndex; i <= e.LastVisibleItemIndex && i < items.Count; i++)
            if (i < _visible.First || i > _visible.Last)
                ((StoryViewModel)BindingContext).ListItemAppearingCommand.Execute(new ItemVisibilityEventArgs(items[i], i));
        _visible = (e.FirstVisibleItemIndex, e.LastVisibleItemIndex);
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
