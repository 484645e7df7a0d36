/*
 * Builds, entirely in code, the list-cell template for a profile's stories. Each cell is a six-row
 * grid that stacks a header, a text body, a like bar and an optional tags row, with a separator at
 * the bottom. Spans and the tags row bind to StoryItem properties through the cell's binding
 * context. Styles are looked up by resource key at runtime.
 */
using GarriTix.Controls;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.Story;
using GarriTix.Views.User;
using Sharpnado.CollectionView.Models;
using EvriLia.Maui.Exceptions;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
using EvriLia.Shared.Models.PageState;
using Color = Microsoft.Maui.Graphics.Color;

namespace GarriTix.Views.MyFriends;

public partial class MyFriendsProfileView : BaseContentPage
{
    /// <summary>
    /// Every call returns a new DataTemplate, and its factory runs once per realized cell, so no
    /// controls are shared between cells.
    /// </summary>
    private static DataTemplate CreateStoryItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var tagsIconLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = AppColors.Primary500Color,
                Text = "\uEA4C"
            };
            // A dynamic resource lets the style follow runtime theme changes. If the key is
            // missing, the label keeps the inline values only.
            tagsIconLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleIconFontSmall");

            var withSpan = new Span();
            withSpan.SetDynamicResource(Span.StyleProperty, "SpanStyleNormalSmall");
            withSpan.SetBinding(Span.TextProperty, nameof(StoryItem.With));

            var tagsSpan = new Span();
            tagsSpan.SetDynamicResource(Span.StyleProperty, "SpanStyleNormalSmall");
            tagsSpan.SetBinding(Span.TextProperty, nameof(StoryItem.TagsText));

            // Both spans share one label, so the single-line tail truncation applies to the joined
            // "with" and tags text as a whole.
            var formattedTags = new FormattedString();
            formattedTags.Spans.Add(withSpan);
            formattedTags.Spans.Add(tagsSpan);

            var tagsTextLabel = new Label
            {
                Margin = new Thickness(-3, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                FormattedText = formattedTags
            };

            var tagsGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(50))),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(42)),
                    new ColumnDefinition(GridLength.Star))
            };
            // When HasTags is false the whole tags grid is hidden, and the Auto-sized row 3 then
            // takes no height.
            tagsGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasTags));
            tagsGrid.Add(tagsIconLabel, 0, 0);
            tagsGrid.Add(tagsTextLabel, 1, 0);

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "StoryItemSeparatorLineTopStyle");

            // Rows: 76 header, 55 text, 50 likes, Auto tags, a fixed 16 gap with no child, then
            // Auto for the separator.
            var itemGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(76)),
                    new RowDefinition(new GridLength(55)),
                    new RowDefinition(new GridLength(50)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(16)),
                    new RowDefinition(GridLength.Auto))
            };
            itemGrid.SetDynamicResource(VisualElement.StyleProperty, "StoryItemGrid16X0Style");
            // These views get no explicit bindings here, so they read the cell's inherited
            // StoryItem context.
            itemGrid.Add(new UserPostHeaderView(), 0, 0);
            itemGrid.Add(new UserPostTextView(), 0, 1);
            itemGrid.Add(new UserPostLikeView(), 0, 2);
            itemGrid.Add(tagsGrid, 0, 3);
            itemGrid.Add(separator, 0, 5);

            return new ViewCell { View = itemGrid };
        });
    }
}
