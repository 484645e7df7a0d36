/*
 * Builds in code the list cell for a story item, bound to StoryItem's Title, Text and Published
 * values. CreateStoryItemTemplate hands CreateStoryItemCell to a DataTemplate, which builds a
 * fresh five-row grid of image, title, body text, published value and separator for each cell.
 * Styles come from GetResource, which searches the page's resources and then the application's.
 */
using GarriTix.Helpers;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {
        /// <summary>
        /// Passing the method rather than a built cell makes the template create new controls for
        /// every row, so no view is shared between cells.
        /// </summary>
        private DataTemplate CreateStoryItemTemplate() => new DataTemplate(CreateStoryItemCell);

        private ViewCell CreateStoryItemCell()
        {
            // Row heights are 75 for the image, auto for the title, star for the body so it takes
            // the leftover height, 30 for the published value and auto for the separator; the
            // Grid.SetRow indexes below must match this order.
            var grid = new Grid
            {
                Style = GetResource("StoryItemGrid16X0Style") as Style,
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(75)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(30)),
                    new RowDefinition(GridLength.Auto)
                }
            };

            var storImage = new Image
            {
                StyleId = "StorImage",
                Margin = new Thickness(0, 23, 0, 0),
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("fantastic_facts")
            };
            Grid.SetRow(storImage, 0);
            grid.Children.Add(storImage);

            var titleLabel = new Label
            {
                Margin = new Thickness(16, 8, 16, 8),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource("LabelStyleBabyXxMedium") as Style,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(titleLabel, 1);
            // The binding resolves against the cell's BindingContext when the list assigns an
            // item.
            titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
            grid.Children.Add(titleLabel);

            var textLabel = new Label
            {
                Margin = new Thickness(8, 0, 15, 30),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource("LabelStyleNormalMedium") as Style,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(textLabel, 2);
            textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
            grid.Children.Add(textLabel);

            var publishedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = GetResource("LabelStyleNormalMicro") as Style,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(publishedLabel, 3);
            publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
            grid.Children.Add(publishedLabel);

            var separator = new BoxView
            {
                Style = GetResource("StoryItemSeparatorLineTopStyle") as Style
            };
            Grid.SetRow(separator, 4);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// A page-level key wins over an application-level one; a miss in both returns null, and
        /// the `as Style` casts then leave the control unstyled without throwing.
        /// </summary>
        private object GetResource(string key)
        {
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
    }
}
