/*
 * Builds the code-created item templates for a step-by-step creation page and hands them to the
 * template selector declared in the page's XAML resources. The constructor fetches that selector
 * after InitializeComponent and gives it two DataTemplates: a cover step and a photo-picking step.
 * Each template builds a fresh control tree every time it is applied. Inside that tree, most
 * bindings resolve against the current item. The page-level commands are found by searching up to
 * the nearest MyProductsCreateTemplateViewModel binding context. Styles and converters come from
 * GetTemplateResource, which looks first in the page's own resources and then in the
 * application's.
 */
using System.Diagnostics;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Controls.Internals;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Converters;

namespace GarriTix.Views.PhotoBook;

/// <summary>
/// Represents a page that displays grid templates
/// </summary>
public partial class MyProductsCreateTemplateView
{
    public MyProductsCreateTemplateView(MyProductsCreateTemplateViewModel vm)
    {
        // The selector lives in the XAML resources, so it can only be read once
        // InitializeComponent has loaded them. The direct cast throws if the key is missing or
        // holds another type.
        InitializeComponent();
        var selector = (PrintProductTemplateSelector)Resources["PrintProductTemplateSelector"];
        selector.ProductNameTemplate = CreateProductNameTemplate();
        // The method group works as the DataTemplate factory, so LoadSelectImagesTemplate runs
        // once for each item that uses this template.
        selector.SelectImagesTemplate = new DataTemplate(LoadSelectImagesTemplate);
        BindingContext = vm;
    }

    void SwipeGestureRecognizer_Swiped(System.Object sender, Microsoft.Maui.Controls.SwipedEventArgs e)
    {
        // Only writes the swipe direction to the trace output; page state is left unchanged.
        Trace.WriteLine(e.Direction);
    }

    private DataTemplate CreateProductNameTemplate()
    {
        return new DataTemplate(() =>
        {
            // Each call to the factory builds a new grid with its own NameScope. The
            // "SkiaCanvasView" name is then registered once per instance, and several instances
            // can exist without clashing.
            var grid = new Grid();
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            grid.SetValue(VisualElement.StyleProperty, GetTemplateResource("GridOnboardingTemplateStyleBase"));
            grid.RowSpacing = 16;
            // Five rows, of which only rows 0 to 2 get children. Rows 3 and 4 stay empty, and the
            // final star row takes up the remaining height.
            grid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star));

            var image = new Image();
            Grid.SetRow(image, 1);
            image.Margin = new Thickness(0, 0, 0, 0);
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.Aspect = Aspect.AspectFit;
            // The image starts hidden, and nothing in this template sets it visible again.
            image.IsVisible = false;
            // Height and width get the same converter and parameter, bound to the whole item
            // ("."), so both request the same value. The canvas below uses "Width_Margin_0" where
            // this image uses "Width_Margin_16".
            image.SetBinding(VisualElement.HeightRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_16"));
            image.SetBinding(VisualElement.WidthRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_16"));
            grid.Children.Add(image);

            var canvasView = new SKCanvasView();
            ((INameScope)nameScope).RegisterName("SkiaCanvasView", canvasView);
            // A fresh SKCanvasView has no StyleId, so in practice this gives it the same name it
            // was registered under.
            if (canvasView.StyleId == null)
            {
                canvasView.StyleId = "SkiaCanvasView";
            }
            canvasView.Margin = new Thickness(0, 0);
            Grid.SetRow(canvasView, 0);
            canvasView.SetBinding(VisualElement.HeightRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_0"));
            canvasView.SetBinding(VisualElement.WidthRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_0"));
            grid.Children.Add(canvasView);

            var addPictureButton = new TmButton();
            // Shares row 1 with the image. The Start alignment keeps the button at the left edge
            // rather than stretching it across the row.
            Grid.SetRow(addPictureButton, 1);
            addPictureButton.Margin = new Thickness(0, 0);
            addPictureButton.SetValue(TmButton.ControlStyleProperty, GetTemplateResource("ButtonStyleSmallPrimaryTransparent"));
            addPictureButton.SetBinding(TmButton.CommandProperty, new Binding("AddPictureCommand"));
            addPictureButton.FontIcon = "\uEA04";
            addPictureButton.HorizontalOptions = LayoutOptions.Start;
            addPictureButton.SetValue(TmButton.IconFontStyleProperty, GetTemplateResource("LabelStyleIconFontSmall"));
            addPictureButton.SetValue(TmButton.IsValidProperty, true);
            addPictureButton.SetBinding(TmButton.TitleTextProperty, new Binding("TitleUploadEditImage"));
            grid.Children.Add(addPictureButton);

            var coverTitleEntry = new TmEntry();
            Grid.SetRow(coverTitleEntry, 2);
            coverTitleEntry.Margin = new Thickness(0);
            coverTitleEntry.SetBinding(TmEntry.TextProperty, new Binding("PhotoBookPageCover.Title"));
            // This binding looks up the element tree for the first binding context of type
            // MyProductsCreateTemplateViewModel. That way text changes run the page's validation
            // command rather than a command on the item.
            coverTitleEntry.SetBinding(TmEntry.TextChangeCommandProperty,
                new Binding("TemplateValidateStepCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsCreateTemplateViewModel))));
            coverTitleEntry.SetValue(TmEntry.EntryInfoTextProperty, AppResources.You_Can_Always_Change_This_At_A_Later_Time);
            coverTitleEntry.SetValue(TmEntry.ControlStyleProperty, GetTemplateResource("EntryDefaultStyle"));
            coverTitleEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Cover_Title);
            coverTitleEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
            coverTitleEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            grid.Children.Add(coverTitleEntry);

            return grid;
        });
    }

    private object GetTemplateResource(string key)
    {
        // Page resources take precedence over application resources with the same key. When
        // neither has the key, null is returned. The callers then apply a null style, or a null
        // converter that leaves the bound value unconverted.
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// The step where the member picks the book's photos: how many are picked, and the button that opens the gallery.
    /// </summary>
    private object LoadSelectImagesTemplate()
    {
        // Four rows: row 0 has no child, the description sits in row 1, the bordered box in row 2,
        // and the star row 3 fills the rest.
        var layout = new Grid();
        layout.SetValue(VisualElement.StyleProperty, GetTemplateResource("GridOnboardingTemplateStyleBase"));
        layout.RowDefinitions = new RowDefinitionCollection {
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Star)
        };

        var descriptionLabel = new Label();
        Grid.SetRow(descriptionLabel, 1);
        descriptionLabel.Margin = new Thickness(0, 16);
        descriptionLabel.LineHeight = 1.0;
        descriptionLabel.SetValue(VisualElement.StyleProperty, GetTemplateResource("LabelStyleNormalMedium"));
        descriptionLabel.Text = AppResources.Select_The_Photos_You_Want_To_Include_In_Your_Photo_Book_And_More;
        layout.Children.Add(descriptionLabel);

        var border = new Border();
        Grid.SetRow(border, 2);
        border.Margin = new Thickness(0, 0, 0, 0);
        border.SetValue(VisualElement.StyleProperty, GetTemplateResource("StandardBorderJustRundCornerStyle"));
        border.Padding = new Thickness(16);
        border.StrokeThickness = 1.0;
        border.Stroke = new SolidColorBrush(AppColors.Beige400Color);

        var content = new Grid();
        content.RowDefinitions = new RowDefinitionCollection {
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto)
        };

        var statusLabel = new Label();
        Grid.SetRow(statusLabel, 0);
        statusLabel.SetValue(VisualElement.StyleProperty, GetTemplateResource("LabelStyleBoldLarge"));
        statusLabel.TextColor = AppColors.Primary500Color;
        // Binds to the current item; nameof only supplies the property name string, so any item
        // with an ImagesStatus property works.
        statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(SelectImagesTemplateModel.ImagesStatus)));
        content.Children.Add(statusLabel);

        var addPicturesButton = new TmButton();
        Grid.SetRow(addPicturesButton, 1);
        addPicturesButton.Margin = new Thickness(0, 16, 0, 0);
        addPicturesButton.SetValue(TmButton.ControlStyleProperty, GetTemplateResource("ButtonStyleLargePrimaryTransparent"));
        // The command is found on the ancestor page view model, not on the item.
        addPicturesButton.SetBinding(TmButton.CommandProperty, new Binding(
            nameof(MyProductsCreateTemplateViewModel.PickImagesCommand),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsCreateTemplateViewModel))));
        // Passes the item itself as the parameter. The shared PickImagesCommand can then tell
        // which step's model the picked images belong to.
        addPicturesButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
        addPicturesButton.FontIcon = "\uea04";
        addPicturesButton.HorizontalOptions = LayoutOptions.Start;
        addPicturesButton.SetValue(TmButton.IconFontStyleProperty, GetTemplateResource("LabelStyleIconFontSmall"));
        addPicturesButton.SetValue(TmButton.IsValidProperty, true);
        // Unlike the cover step's button, the title here is fixed localized text rather than a
        // binding.
        addPicturesButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pictures);
        content.Children.Add(addPicturesButton);

        border.Content = content;
        layout.Children.Add(border);
        return layout;
    }
}
