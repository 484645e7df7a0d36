/*
 * Builds, in code, the item template for a story list: each item becomes a one-column grid of five
 * rows holding a rounded, bordered image, a title, the body text, the published value and a
 * separator line. Styles and converters are looked up by key, first in the page's resources and
 * then in the application's. The image size and the first row's height come from one converter,
 * given the whole item and a parameter string.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    /// <summary>
    /// The page's own dictionary wins when both define the key; otherwise the application
    /// dictionary is indexed directly.
    /// </summary>
    private object GetResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

    /// <summary>
    /// The factory runs once for each cell created, so every cell gets its own grid and controls.
    /// </summary>
    private DataTemplate CreateStoryItemTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Style = (Style)GetResource("StoryItemGrid16X0Style"),
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star))
        };

        var mediaRow = new RowDefinition();
        // Path "." passes the whole bound item to the converter. The image's height uses the same
        // parameter, so this row's height matches it.
        mediaRow.SetBinding(RowDefinition.HeightProperty, new Binding(".",
            converter: (IValueConverter)GetResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));
        grid.RowDefinitions.Add(mediaRow);
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        // A fixed height of 35 units for the published row.
        grid.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        var image = new Image { Aspect = Aspect.AspectFill };
        // OneTime bindings read the value once, when the context is set. The title binding uses
        // the default mode instead.
        image.SetBinding(Image.SourceProperty, new Binding(nameof(StoryItem.ImageUrl), BindingMode.OneTime));
        image.SetBinding(WidthRequestProperty, new Binding(".",
            converter: (IValueConverter)GetResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Width_Margin_16"));
        image.SetBinding(HeightRequestProperty, new Binding(".",
            converter: (IValueConverter)GetResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));

        var border = new Border
        {
            Style = (Style)GetResource("StandardBorderJustRundCornerStyle"),
            Margin = new Thickness(0, 16, 0, 0),
            Content = image
        };
        // With no row set, the border sits in row 0.
        grid.Children.Add(border);

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)GetResource("LabelStyleBabyXxMedium"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Title)));
        grid.Children.Add(titleLabel);

        var textLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)GetResource("LabelStyleNormalMedium"),
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(textLabel, 2);
        textLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text), BindingMode.OneTime));
        grid.Children.Add(textLabel);

        var publishedLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)GetResource("LabelStyleNormalMicro")
        };
        Grid.SetRow(publishedLabel, 3);
        publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published), BindingMode.OneTime));
        grid.Children.Add(publishedLabel);

        var separator = new BoxView
        {
            Style = (Style)GetResource("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 4);
        grid.Children.Add(separator);

        // Wrapped in a ViewCell, as list templates expect cells.
        return new ViewCell { View = grid };
    });
}
