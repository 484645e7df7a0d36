/*
 * Builds the story page's code-behind. The constructor loads the XAML layout and makes the
 * injected StoryViewModel the binding context. A template factory builds each story tile in code.
 * Every tile binds to a StoryItem and sends taps to the view model's ListItemSelectCommand with
 * the item as the parameter. Styles are looked up by key, first in the page's resources and then
 * in the application's.
 */
using CommunityToolkit.Maui.Core.Extensions;
using GarriTix.Controls;
using GarriTix.ViewModels.Story;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    public StoryView(StoryViewModel viewModel)
    {
        // The XAML elements are created first, so setting BindingContext afterward passes the view
        // model down to them.
        InitializeComponent();

        BindingContext = viewModel;
    }

    /// <summary>
    /// The lambda runs once for each tile, so every item gets its own grid, gesture and labels. The
    /// tile is 300 wide, with a fixed 207-high image row, auto-height title and date rows, and the
    /// text row taking whatever height remains.
    /// </summary>
    private DataTemplate CreateStoryItemTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Padding = new Thickness(0, 0, 16, 0),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(207)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            IsClippedToBounds = true,
            WidthRequest = 300
        };

        var tapGesture = new TapGestureRecognizer();
        // A tile's binding context is its item, so the command is found by walking up to the
        // nearest ancestor whose binding context is a StoryViewModel.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding(nameof(StoryViewModel.ListItemSelectCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
        // Binding to "." passes the whole StoryItem as the command parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(tapGesture);

        // The image, border and labels are input-transparent, so taps fall through to the grid's
        // tap recognizer.
        var image = new MonthlyCachedImage
        {
            Aspect = Aspect.AspectFill,
            InputTransparent = true
        };
        image.SetBinding(MonthlyCachedImage.CachedSourceProperty, new Binding(nameof(StoryItem.ImageUrl)));

        var frameImage = new Border
        {
            StyleId = "FrameImage",
            InputTransparent = true,
            Style = FindStyle("StandardBorderJustRundCornerStyle"),
            Content = image
        };
        // The border has no row set, so it stays in row 0, the 207-high image row.
        grid.Children.Add(frameImage);

        var titleLabel = new Label
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.WordWrap,
            MaxLines = 2,
            Style = FindStyle("LabelStyleBabyXxMedium"),
            VerticalOptions = LayoutOptions.Start
        };
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Title)));
        Grid.SetRow(titleLabel, 1);
        grid.Children.Add(titleLabel);

        var textLabel = new Label
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.WordWrap,
            MaxLines = 3,
            Style = FindStyle("LabelStyleNormalMedium"),
            TextType = TextType.Text,
            VerticalOptions = LayoutOptions.Start
        };
        textLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text)));
        Grid.SetRow(textLabel, 2);
        grid.Children.Add(textLabel);

        var publishedLabel = new Label
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleNormalMicro")
        };
        publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published)));
        Grid.SetRow(publishedLabel, 3);
        grid.Children.Add(publishedLabel);

        return grid;
    });

    /// <summary>
    /// Page resources are checked first, and Application.Current is consulted only when the key is
    /// absent there; a null application counts as not found. The result is null when the key is
    /// missing or its value is not a Style.
    /// </summary>
    private Style FindStyle(string key) =>
        Resources.TryGetValue(key, out var value) || Application.Current?.Resources.TryGetValue(key, out value) == true
            ? value as Style
            : null;
}
