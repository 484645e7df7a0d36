/*
 * Builds, in code, the item template for an article list on the stages page: each item is a
 * two-row grid with a rounded, tappable thumbnail above a centered title of at most two lines.
 * Taps on the grid and on the image both bind to the page view model's show-article command, each
 * passing the item itself as the parameter. Styles and converters are looked up by key, first in
 * the page's resources and then in the application's.
 */
using GarriTix.ViewModels.Stage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class StagesViewV2 : BaseContentPage
{
    // ReSharper disable once MemberCanBePrivate.Global
    public StagesViewV2()
    {
        InitializeComponent();
        // The page supplies its own view model, which is the ancestor context the template's
        // command bindings search for.
        BindingContext = new StagesViewModelV2();
    }

    private DataTemplate CreateArticleTemplate()
    {
        // The factory runs for each realized item, so every item gets its own controls,
        // recognizers and bindings.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 24, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            var gridTap = new TapGestureRecognizer();
            gridTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateShowArticleCommandBinding());
            gridTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(gridTap);

            var border = new Border
            {
                Style = (Style)FindResource("StandardBorderJustRundCornerStyle")
            };

            var image = new Image
            {
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(Image.SourceProperty,
                new Binding("Thumbnail",
                    converter: (IValueConverter)FindResource("TmStringToImageSourceConverter")));
            // Both size bindings pass the whole item to the same converter and differ only in the
            // parameter string.
            image.SetBinding(VisualElement.HeightRequestProperty,
                new Binding(".",
                    converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
                    converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));
            image.SetBinding(VisualElement.WidthRequestProperty,
                new Binding(".",
                    converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
                    converterParameter: "Width_Margin_16"));

            var imageTap = new TapGestureRecognizer();
            imageTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateShowArticleCommandBinding());
            imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            image.GestureRecognizers.Add(imageTap);

            border.Content = image;
            grid.Children.Add(border);

            var title = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Style = (Style)FindResource("LabelStyleBabyLarge")
            };
            // The border sits in row 0 by default, so the title lands beneath the image.
            Grid.SetRow(title, 1);
            title.SetBinding(Label.TextProperty, new Binding("ArticleTitle"));
            grid.Children.Add(title);

            return grid;
        });
    }

    /// <summary>
    /// Each item's binding context is the article, so the command is found by walking up to the
    /// first ancestor whose binding context is a StagesViewModelV2.
    /// </summary>
    private static Binding CreateShowArticleCommandBinding()
    {
        return new Binding("ShowArticleViewCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext,
                typeof(StagesViewModelV2)));
    }

    /// <summary>
    /// A key missing from both dictionaries yields null, and the casts at the call sites then pass
    /// null on instead of throwing.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
