/*
 * Builds the card view for one story item entirely in code. It is a seven-row grid holding, from
 * top to bottom, an image inside a border, a category line, a title, a two-line text excerpt, a
 * "read more" button, the published value and a separator line, all returned wrapped in a
 * ViewCell. Each label and the image bind to properties of the cell's binding context, and every
 * style is applied by resource key so it follows later changes to that resource.
 */
#nullable disable
namespace GarriTix.Views.Story
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using GarriTix.Resources.Translations;
    using GarriTix.Services.ApiService.Models;
    using EvriLia.Maui.Controls;

    public partial class StoryView : global::EvriLia.Maui.Views.BaseContentPage
    {
        private sealed partial class StoryItemTemplate
        {
            /// <summary>
            /// Each call creates a new, independent control tree, so no control is shared between
            /// cells; the result is typed as object and holds a ViewCell whose View is the grid.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Row 0 has a fixed height of 200 units and holds the bordered image; rows 1 to 6
                // size to their content and take one child each, in the order the children are
                // added below.
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition(new GridLength(200d)),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto))
                };
                grid.SetDynamicResource(VisualElement.StyleProperty, "StoryItemGrid16X0Style");

                // The converter is fetched from application resources once per call and shared by
                // the width and height bindings.
                var imageSizeConverter = (IValueConverter)Application.Current.Resources["TmImageHeightFromDisplayWidthConverter"];

                var image = new Image
                {
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(Image.SourceProperty, nameof(StoryItem.ImageUrl));
                // The path "." hands the whole bound item to the converter, and the parameter
                // string is the only thing that tells the width binding apart from the height
                // binding.
                image.SetBinding(VisualElement.WidthRequestProperty, new Binding(".", converter: imageSizeConverter, converterParameter: "Width_Margin_16"));
                image.SetBinding(VisualElement.HeightRequestProperty, new Binding(".", converter: imageSizeConverter, converterParameter: "Height_LandscapeX_Margin_0"));

                var imageBorder = new Border
                {
                    Content = image
                };
                // The image is never given a row, so it and its border sit in the default row 0,
                // the fixed 200-unit row.
                imageBorder.SetDynamicResource(VisualElement.StyleProperty, "StandardBorderJustRundCornerStyle");
                grid.Children.Add(imageBorder);

                var categoryLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextTransform = TextTransform.Uppercase,
                    VerticalOptions = LayoutOptions.Start
                };
                // Without an explicit row, the label would fall into row 0 and overlap the image.
                Grid.SetRow(categoryLabel, 1);
                categoryLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBoldMicro");
                categoryLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Category));
                grid.Children.Add(categoryLabel);

                var titleLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(titleLabel, 2);
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabyXxMedium");
                titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
                grid.Children.Add(titleLabel);

                var textLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(textLabel, 3);
                textLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelNormalBaseStyle");
                textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
                grid.Children.Add(textLabel);

                // InputTransparent makes the button ignore touches, so a tap on it reaches
                // whatever lies beneath it in the cell rather than the button itself.
                var readMoreButton = new TmButton
                {
                    Margin = new Thickness(0d, 16d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.Center,
                    InputTransparent = true,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(readMoreButton, 4);
                // TmButton is styled through its own ControlStyleProperty, not
                // VisualElement.StyleProperty as the labels are.
                readMoreButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
                // The caption is copied once when the cell is built; it is not a binding, so a
                // cell that already exists keeps the text it was created with.
                readMoreButton.SetValue(TmButton.TitleTextProperty, AppResources.Read_More);
                grid.Children.Add(readMoreButton);

                var publishedLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(publishedLabel, 5);
                publishedLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleNormalMicro");
                // No format string is given, so the published value is shown as the binding's
                // default text conversion of the property.
                publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
                grid.Children.Add(publishedLabel);

                var separator = new BoxView();
                // The separator takes the last row, so it draws below the published line of each
                // card.
                Grid.SetRow(separator, 6);
                separator.SetDynamicResource(VisualElement.StyleProperty, "StoryItemSeparatorLineTopStyle");
                grid.Children.Add(separator);

                return new ViewCell
                {
                    View = grid
                };
            }
        }
    }
}
