/*
 * Builds in code the cell for one story post: a seven-row grid holding a post header, text, a tag
 * line, a separator, a horizontal media strip, a likes view and a closing line, wrapped in a
 * ViewCell. Styles are looked up by key, first on the page and then on the application. The text
 * row's and tag row's visibility and the tag line's text come from bindings whose paths are
 * StoryItem property names, so they resolve against a binding context with those members.
 * CreateMediaItemView builds each media item through a DataTemplate.
 */
using GarriTix.Controls;
using EvriLia.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using GarriTix.Services.AppData;
using GarriTix.Services.Business;
using GarriTix.Services.Operations;
using EvriLia.Maui.Helpers;
using BarcodeScanning.Native.Maui.Platforms.Android;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using GarriTix.Controls;
using GarriTix.Controls.Cells;
using NativeMedia;
using EvriLia.Maui.Resources.Theming;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {
        /// <summary>
        /// Page-level keys win because the page's own Resources are checked first, and only misses
        /// fall through to the application dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            // Returns null when there is no current Application; callers cast the result to Style,
            // so a null becomes a null style.
            return Microsoft.Maui.Controls.Application.Current?.Resources[key];
        }

        private object CreateStoryItemCell()
        {
            // Rows 0 to 6 are assigned to children below in top-to-bottom order, and row 4's fixed
            // 400 height matches the media scroll's HeightRequest.
            var grid = new Grid
            {
                Style = (Style)FindResource("StoryItemGrid16X0Style"),
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(400)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            var header = new UserPostHeaderView
            {
                Margin = new Thickness(16, 0, 16, 16)
            };
            Grid.SetRow(header, 0);
            grid.Children.Add(header);

            var text = new UserPostTextView
            {
                Margin = new Thickness(16, 0, 16, 16)
            };
            Grid.SetRow(text, 1);
            // When HasText is false the view is hidden and its Auto row can shrink, so the
            // following rows move up.
            text.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasText));
            grid.Children.Add(text);

            // The Auto column sizes to the icon, and the Star column gives the label the remaining
            // width so tail truncation can apply.
            var tagsGrid = new Grid
            {
                Margin = new Thickness(16, 0, 16, 16),
                ColumnSpacing = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            Grid.SetRow(tagsGrid, 2);
            tagsGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasTags));

            var tagsIcon = new Label
            {
                Margin = new Thickness(0),
                Style = (Style)FindResource("LabelStyleIconFontMedium"),
                TextColor = AppColors.Primary500Color,
                LineHeight = 1,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "\uEA4C"
            };
            // With no SetColumn call the icon stays in column 0.
            tagsGrid.Children.Add(tagsIcon);

            var withSpan = new Span
            {
                Style = (Style)FindResource("SpanStyleNormalSmall")
            };
            withSpan.SetBinding(Span.TextProperty, nameof(StoryItem.With));

            var tagsSpan = new Span
            {
                Style = (Style)FindResource("SpanStyleNormalSmall")
            };
            tagsSpan.SetBinding(Span.TextProperty, nameof(StoryItem.TagsText));

            // Both spans share one label, so the "With" text and the tags text flow on a single
            // line and are cut at the end with MaxLines 1.
            var tagsLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                LineHeight = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                FormattedText = new FormattedString
                {
                    Spans = { withSpan, tagsSpan }
                }
            };
            Grid.SetColumn(tagsLabel, 1);
            tagsGrid.Children.Add(tagsLabel);
            // The tag grid is added to the outer grid only after its icon and label are in place.
            grid.Children.Add(tagsGrid);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = AppColors.BorderPrimaryColor,
                Margin = new Thickness(16, 0, 16, 16)
            };
            Grid.SetRow(separator, 3);
            grid.Children.Add(separator);

            var mediaLayout = new HorizontalStackLayout();
            mediaLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(StoryItem.MediaList));
            // The HorizontalStackLayout creates one child per MediaList entry by calling
            // CreateMediaItemView. It does not scroll by itself, which is why it becomes the
            // Content of the horizontal ScrollView.
            BindableLayout.SetItemTemplate(mediaLayout, new DataTemplate(CreateMediaItemView));

            var mediaScroll = new ScrollView
            {
                HeightRequest = 400,
                Margin = new Thickness(0, 16, 0, 0),
                Style = (Style)FindResource("ScrollViewBaseStyle"),
                Orientation = ScrollOrientation.Horizontal,
                Content = mediaLayout
            };
            Grid.SetRow(mediaScroll, 4);
            grid.Children.Add(mediaScroll);

            var likes = new UserPostLikeView
            {
                Margin = new Thickness(16, 16, 16, 0)
            };
            Grid.SetRow(likes, 5);
            grid.Children.Add(likes);

            var bottomLine = new BoxView
            {
                Style = (Style)FindResource("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(bottomLine, 6);
            grid.Children.Add(bottomLine);

            // The grid is returned as the View of a ViewCell, and the return type is object.
            return new ViewCell
            {
                View = grid
            };
        }
    }
}
