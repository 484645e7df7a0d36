/*
 * Builds the article library page in code and binds it to its view model. Search results and the
 * refreshable article list share the bottom row, and IsBrowserMode shows the list while hiding the
 * results.
 */
using System;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;
using GarriTix.ViewModels.Article;

namespace GarriTix.Views.Article;

/// <summary>
/// Artikelbiblioteket: sökfält med fri text och träfflista, samt bläddra-läget
/// med standardflikar och artikellista per kategori.
/// </summary>
public partial class ArticleLibraryView : BaseContentPage
{
    private void InitializeComponent()
    {
        this.SetBinding(ShowNavbarBackButtonProperty, nameof(ArticleLibraryViewModel.ShowNavbarBackButton));

        var searchEntry = new Entry { ReturnType = ReturnType.Search };
        searchEntry.SetBinding(Entry.ReturnCommandProperty, nameof(ArticleLibraryViewModel.SearchCommand));
        searchEntry.SetBinding(Entry.TextProperty, nameof(ArticleLibraryViewModel.SearchQuery), BindingMode.TwoWay);

        var clearButton = new Button { Text = "X" };
        clearButton.SetBinding(IsVisibleProperty, nameof(ArticleLibraryViewModel.ClearIsVisible));
        clearButton.SetBinding(Button.CommandProperty, nameof(ArticleLibraryViewModel.ResetSearchCommand));

        var searchBar = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        searchBar.Add(searchEntry, 0, 0);
        searchBar.Add(clearButton, 1, 0);

        var tabs = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            ItemsLayout = LinearItemsLayout.Horizontal
        };
        tabs.SetBinding(IsVisibleProperty, nameof(ArticleLibraryViewModel.IsBrowserMode));
        tabs.SetBinding(ItemsView.ItemsSourceProperty, nameof(ArticleLibraryViewModel.ArticleTabMenuItems));
        tabs.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(ArticleLibraryViewModel.SelectedTab), BindingMode.TwoWay);
        tabs.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, nameof(ArticleLibraryViewModel.SelectedTabCommand));

        var resultCountLabel = new Label();
        resultCountLabel.SetBinding(Label.TextProperty, nameof(ArticleLibraryViewModel.SearchResultCountText));
        resultCountLabel.Triggers.Add(HideInBrowserMode(typeof(Label)));

        var hitList = new CollectionView();
        hitList.Triggers.Add(HideInBrowserMode(typeof(CollectionView)));
        hitList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ArticleLibraryViewModel.ArticleHitList));

        var searchResults = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        searchResults.Add(resultCountLabel, 0, 0);
        searchResults.Add(hitList, 0, 1);

        var articleList = new CollectionView();
        articleList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ArticleLibraryViewModel.ArticlesList));

        var refreshView = new RefreshView { Content = articleList };
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(ArticleLibraryViewModel.RefreshArticlesCommand));
        refreshView.SetBinding(IsVisibleProperty, nameof(ArticleLibraryViewModel.IsBrowserMode));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(ArticleLibraryViewModel.IsRefreshing), BindingMode.TwoWay);

        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        root.Add(searchBar, 0, 0);
        root.Add(tabs, 0, 1);
        root.Add(searchResults, 0, 2);
        root.Add(refreshView, 0, 2);

        Content = root;
    }

    /// <summary>
    /// Sets IsVisible to false on the target element while IsBrowserMode is true.
    /// </summary>
    private static DataTrigger HideInBrowserMode(Type targetType)
    {
        return new DataTrigger(targetType)
        {
            Binding = new Binding(nameof(ArticleLibraryViewModel.IsBrowserMode)),
            Value = true,
            Setters =
            {
                new Setter { Property = IsVisibleProperty, Value = false }
            }
        };
    }
}
