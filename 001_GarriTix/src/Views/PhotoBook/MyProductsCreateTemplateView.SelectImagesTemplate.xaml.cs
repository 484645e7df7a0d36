/*
 * Builds, in code, the visual tree for one item of the photo-selection step. The tree is a grid
 * with a description label and a bordered panel, and the panel holds a status label and an
 * add-pictures button. Style keys are resolved through FindResource, which searches parentValues
 * in order and then the application's resources. The status text binds to the item's ImagesStatus.
 * The button's command is taken from the enclosing MyProductsCreateTemplateViewModel, and the
 * button passes the item itself as the parameter.
 */
namespace GarriTix.Views.PhotoBook;

using GarriTix.Resources.Translations;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage {
    private sealed partial class ff {
        /// <summary>
        /// Each call creates a new, separate tree and returns it as an object, so every item shown
        /// gets its own controls.
        /// </summary>
        internal object LoadDataTemplate() {
            var layout = new Grid();
            layout.SetValue(VisualElement.StyleProperty, FindResource("GridOnboardingTemplateStyleBase"));
            // Four rows are defined, but the children below only use rows 1 and 2, so rows 0 and 3
            // stay empty here.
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
            descriptionLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleNormalMedium"));
            descriptionLabel.Text = AppResources.Select_The_Photos_You_Want_To_Include_In_Your_Photo_Book_And_More;
            layout.Children.Add(descriptionLabel);

            var border = new Border();
            Grid.SetRow(border, 2);
            border.Margin = new Thickness(0, 0, 0, 0);
            border.SetValue(VisualElement.StyleProperty, FindResource("StandardBorderJustRundCornerStyle"));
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
            statusLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBoldLarge"));
            statusLabel.TextColor = AppColors.Primary500Color;
            // The path is resolved against the item's own BindingContext, not against the page's
            // view model.
            statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(SelectImagesTemplateModel.ImagesStatus)));
            content.Children.Add(statusLabel);

            var addPicturesButton = new TmButton();
            Grid.SetRow(addPicturesButton, 1);
            addPicturesButton.Margin = new Thickness(0, 16, 0, 0);
            addPicturesButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimaryTransparent"));
            // FindAncestorBindingContext climbs the visual tree to the first ancestor whose
            // BindingContext is a MyProductsCreateTemplateViewModel, so the command comes from the
            // page and not from the item.
            addPicturesButton.SetBinding(TmButton.CommandProperty, new Binding(
                nameof(MyProductsCreateTemplateViewModel.PickImagesCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsCreateTemplateViewModel))));
            // The "." path passes the item's whole BindingContext as the parameter, which tells
            // the shared command which item was tapped.
            addPicturesButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
            addPicturesButton.FontIcon = "\uea04";
            addPicturesButton.HorizontalOptions = LayoutOptions.Start;
            addPicturesButton.SetValue(TmButton.IconFontStyleProperty, FindResource("LabelStyleIconFontSmall"));
            addPicturesButton.SetValue(TmButton.IsValidProperty, true);
            addPicturesButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pictures);
            content.Children.Add(addPicturesButton);

            border.Content = content;
            layout.Children.Add(border);
            return layout;
        }

        /// <summary>
        /// The first VisualElement in parentValues that holds the key wins. Entries that are not
        /// VisualElements are skipped.
        /// </summary>
        private object FindResource(string key) {
            foreach (object parent in parentValues) {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    return value;
            }
            // If no parent holds the key, the application resources are checked. When the key is
            // missing there too, or Application.Current is null, the result is null and that null
            // reaches SetValue.
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue) ? appValue : null;
        }
    }
}
