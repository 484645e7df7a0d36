/*
 * Builds the article item template for the stages page in code rather than XAML. Each item is a
 * grid with a rounded bordered image above a centred title clamped to two lines. Tapping either
 * the grid or the image runs ShowArticleViewCommand from the nearest ancestor whose binding
 * context is a StagesViewModel, passing the article along. Styles and converters are looked up on
 * the page first, then on the application.
 */
namespace GarriTix.Views.Stage;

using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Stage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;
using EvriLia.Maui.Views;

[XamlFilePath("Views/Stage/StagesView.xaml")]
public partial class StagesView : BaseContentPage
{
    private DataTemplate CreateArticleTemplate()
    {
        // The factory runs once per realized item, so every item gets its own controls and gesture
        // recognizers.
        return new DataTemplate(CreateArticleView);
    }

    private View CreateArticleView()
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
        // Each call builds a new recognizer, so the grid and the image each get their own.
        grid.GestureRecognizers.Add(CreateShowArticleGesture());

        var border = new Border
        {
            Style = (Style)FindTemplateResource("StandardBorderJustRundCornerStyle")
        };

        var image = new Image
        {
            Aspect = Aspect.AspectFill
        };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(Article.Thumbnail),
            converter: (IValueConverter)FindTemplateResource("TmStringToImageSourceConverter")));
        // Both size bindings hand the whole item to the same converter; only the parameter string
        // differs, choosing height or width.
        image.SetBinding(VisualElement.HeightRequestProperty, new Binding(".",
            converter: (IValueConverter)FindTemplateResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));
        image.SetBinding(VisualElement.WidthRequestProperty, new Binding(".",
            converter: (IValueConverter)FindTemplateResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Width_Margin_16"));
        image.GestureRecognizers.Add(CreateShowArticleGesture());

        border.Content = image;
        grid.Children.Add(border);

        var title = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Fill,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2,
            Style = (Style)FindTemplateResource("LabelStyleBabyLarge")
        };
        // Row 1 is the second auto-sized row, so the title sits under the image.
        Grid.SetRow(title, 1);
        title.SetBinding(Label.TextProperty, new Binding(nameof(Article.ArticleTitle)));
        grid.Children.Add(title);

        return grid;
    }

    private static TapGestureRecognizer CreateShowArticleGesture()
    {
        var gesture = new TapGestureRecognizer();
        // The item's binding context is the article, so the command has to be found on an
        // ancestor's view model.
        gesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowArticleViewCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StagesViewModel))));
        // Binding "." passes the article itself as the command parameter.
        gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        return gesture;
    }

    private object FindTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Page resources win over application resources; with no current application this returns
        // null.
        return Application.Current?.Resources[key];
    }
}
