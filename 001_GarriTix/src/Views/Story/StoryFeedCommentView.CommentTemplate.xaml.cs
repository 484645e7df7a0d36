/*
 * Builds the row template for a story's comment list in code rather than XAML. Each row is a
 * three-column, two-row grid: an avatar on the left, the author name and time above the comment
 * text in the middle, and a tappable icon on the right. CreateCommentItemTemplate wraps
 * LoadCommentItem in a DataTemplate, so every realized row gets its own controls, bound to that
 * row's item. Styles are resolved by key through FindStyle, which checks the page resources first
 * and then the application resources. The icon's tap command comes from the page's
 * StoryFeedCommentViewModel, with the row item passed as the parameter.
 */
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
#nullable disable

namespace GarriTix.Views.Story;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StoryFeedCommentView : BaseContentPage
{
    public StoryFeedCommentView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing the factory method instead of a built view makes the template create a fresh control
    /// tree for each row.
    /// </summary>
    private DataTemplate CreateCommentItemTemplate() => new DataTemplate(LoadCommentItem);

    private object LoadCommentItem()
    {
        var item = new Grid
        {
            StyleId = "Item",
            Margin = new Thickness(0, 4),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 8,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var authorImage = new Image
        {
            HeightRequest = 42,
            WidthRequest = 42,
            VerticalOptions = LayoutOptions.Center,
            Clip = new EllipseGeometry { Center = new Point(20, 21), RadiusX = 20, RadiusY = 20 }
        };
        // Spanning both rows keeps the avatar beside both the header and the text.
        Grid.SetRowSpan(authorImage, 2);
        // These binding paths resolve against the row's item: Author.ImageUrl, AuthorName, Time
        // and Text.
        authorImage.SetBinding(Image.SourceProperty, "Author.ImageUrl");
        item.Children.Add(authorImage);

        var header = new HorizontalStackLayout
        {
            Spacing = 8,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(header, 1);

        var authorLabel = new Label
        {
            Style = FindStyle("LabelStyleBoldSmall"),
            LineHeight = 1
        };
        authorLabel.SetBinding(Label.TextProperty, "AuthorName");
        header.Children.Add(authorLabel);

        var timeLabel = new Label
        {
            Style = FindStyle("LabelStyleNormalSmall"),
            TextColor = AppColors.Gray400Color,
            LineHeight = 1
        };
        timeLabel.SetBinding(Label.TextProperty, "Time");
        header.Children.Add(timeLabel);
        item.Children.Add(header);

        var textLabel = new Label
        {
            LineHeight = 1,
            Margin = new Thickness(0, 4, 0, 0),
            Style = FindStyle("LabelStyleNormalSmall")
        };
        Grid.SetRow(textLabel, 1);
        Grid.SetColumn(textLabel, 1);
        textLabel.SetBinding(Label.TextProperty, "Text");
        item.Children.Add(textLabel);

        var moreLabel = new Label
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            TextColor = AppColors.Gray900Color,
            Style = FindStyle("LabelStyleIconFontMedium"),
            Text = "\uEA4F",
            Margin = new Thickness(0),
            VerticalTextAlignment = TextAlignment.Center,
            LineHeight = 1
        };
        Grid.SetColumn(moreLabel, 2);
        Grid.SetRowSpan(moreLabel, 2);

        var moreTap = new TapGestureRecognizer();
        // The row's binding context is the comment item, so the command is fetched from the
        // nearest ancestor whose binding context is a StoryFeedCommentViewModel.
        moreTap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("CommentMoreCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryFeedCommentViewModel))));
        // "." binds the whole row item as the parameter, so the command knows which comment was
        // tapped.
        moreTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        moreLabel.GestureRecognizers.Add(moreTap);
        item.Children.Add(moreLabel);

        // Wrapping the grid in a ContentView lets the named style apply to the entire row.
        return new ContentView
        {
            Style = FindStyle("ContentViewSelectedItemBeige200"),
            Content = item
        };
    }

    /// <summary>
    /// The result is null if the key is missing from both dictionaries or the value isn't a Style.
    /// Callers assign it directly to Style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value as Style;
        // Application.Current is null-checked before its resources are read.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;
        return null;
    }
}
