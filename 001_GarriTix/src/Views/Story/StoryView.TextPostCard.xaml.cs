/*
 * Constructs in code the feed cell for StoryView, a grid wrapped in a ViewCell. The grid stacks a
 * post header, post text, like bar, an optional tags line, a spacer and a separator. Styles are
 * looked up by key through FindStyle, and bindings tie the tags line's visibility and text to
 * StoryItem properties.
 */
using GarriTix.Controls;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    // Builds the cell shown for each story item in the feed
    private object LoadStoryItemTemplate()
    {
        // Rows from top to bottom: header 76, text 55, likes 50, tags Auto, a 16-unit spacer that
        // no child occupies, and the separator Auto.
        var itemGrid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(76)),
                new RowDefinition(new GridLength(55)),
                new RowDefinition(new GridLength(50)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(16)),
                new RowDefinition(GridLength.Auto)
            }
        };

        var headerView = new UserPostHeaderView();
        Grid.SetRow(headerView, 0);
        itemGrid.Children.Add(headerView);

        var textView = new UserPostTextView();
        Grid.SetRow(textView, 1);
        itemGrid.Children.Add(textView);

        var likeView = new UserPostLikeView();
        Grid.SetRow(likeView, 2);
        itemGrid.Children.Add(likeView);

        // The icon sits in a fixed 42-wide column, and the text takes the remaining width.
        var tagsGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(50))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(42)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(tagsGrid, 3);
        // The binding path resolves against the cell's binding context, so the whole tags line
        // shows only while HasTags is true.
        tagsGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasTags));

        var tagIconLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            TextColor = AppColors.Primary500Color,
            Style = FindStyle("LabelStyleIconFontSmall"),
            Text = "\uEA4C"
        };
        tagsGrid.Children.Add(tagIconLabel);

        var withSpan = new Span
        {
            Style = FindStyle("SpanStyleNormalSmall")
        };
        withSpan.SetBinding(Span.TextProperty, nameof(StoryItem.With));

        var tagsSpan = new Span
        {
            Style = FindStyle("SpanStyleNormalSmall")
        };
        tagsSpan.SetBinding(Span.TextProperty, nameof(StoryItem.TagsText));

        // The label renders With directly followed by TagsText on one line with tail truncation.
        // The -3 left margin pulls the text slightly toward the icon column.
        var tagsTextLabel = new Label
        {
            Margin = new Thickness(-3, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            FormattedText = new FormattedString
            {
                Spans = { withSpan, tagsSpan }
            }
        };
        Grid.SetColumn(tagsTextLabel, 1);
        tagsGrid.Children.Add(tagsTextLabel);

        itemGrid.Children.Add(tagsGrid);

        var separatorLine = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separatorLine, 5);
        itemGrid.Children.Add(separatorLine);

        return new ViewCell
        {
            View = itemGrid
        };
    }

    private Style FindStyle(string key)
    {
        // Page resources are checked first, and the application dictionary only when the page
        // lacks the key. A null Application.Current makes the comparison false. A missing key, or
        // a value that is not a Style, returns null.
        if (Resources.TryGetValue(key, out var value) || Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value as Style;

        return null;
    }
}
