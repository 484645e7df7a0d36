/*
 * Builds a list cell that shows a horizontally scrolling row of article views, with a separator
 * line in a second grid row below it. Styles are found by key, looking in the page's resources
 * first and then the application's.
 */
using GarriTix.Misc.Deeplinks;
using GarriTix.Misc.TelemetryModels;
using GarriTix.Services.ApiService.ApiClients;
using GarriTix.Services.ApiService.Interfaces;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.Telemetry;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {
        private ViewCell CreateStoryArticlesCell()
        {
            var grid = new Grid
            {
                Style = FindStyleResource("StoryItemGrid16X0Style"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            var articlesLayout = new HorizontalStackLayout();
            // The path is resolved against the cell's binding context, so each cell's item must
            // expose ArticleList for the row to fill.
            articlesLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(StoryItem.ArticleList));
            // The layout creates one view per article through this template, calling
            // CreateStoryArticleItemView for each.
            BindableLayout.SetItemTemplate(articlesLayout, new DataTemplate(CreateStoryArticleItemView));

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 16, 0, 0),
                Style = FindStyleResource("ScrollViewBaseStyle"),
                Orientation = ScrollOrientation.Horizontal,
                Content = articlesLayout
            };
            grid.Children.Add(scrollView);

            var separator = new BoxView
            {
                Style = FindStyleResource("StoryItemSeparatorLineTopStyle")
            };
            // The scroll view is left in the default row 0, so the separator sits below it.
            Grid.SetRow(separator, 1);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        private Style FindStyleResource(string key)
        {
            // Page resources win over application ones for the same key. A null
            // Application.Current counts as not found.
            if (Resources.TryGetValue(key, out var value)
                || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
            {
                // A resource found under the key that is not a Style gives null.
                return value as Style;
            }

            return null;
        }
    }
}
