/*
 * Builds, in code, the row template for video story items and the resource lookup it relies on.
 * Each item becomes a ViewCell that wraps a four-row Grid: an image sized from the item, a
 * centered play icon, a title, body text and a separator line. Tapping the play icon runs
 * PlayCommand on an ancestor StoryViewModel and passes the item. Styles and converters come from
 * FindStaticResource, which checks the page's resources first and then the application's.
 */
using System.Collections.Generic;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story
{
    /// <summary>
    /// Interaction logic for StoryView.xaml.
    /// </summary>
    public partial class StoryView : BaseContentPage
    {
        private DataTemplate CreateStoryVideoItemTemplate()
        {
            // The factory lambda runs once for each cell the list realizes, so every cell gets its
            // own controls, with the item as BindingContext.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Style = FindStaticResource("StoryItemGrid16X0Style") as Style,
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto))
                };

                var storyImage = new Image
                {
                    StyleId = "StoryImageSource",
                    Aspect = Aspect.AspectFit
                };
                // Both size bindings pass the whole item (".") through the same converter; only
                // the parameter string differs between height and width.
                storyImage.SetBinding(VisualElement.HeightRequestProperty, new Binding(
                    ".",
                    converter: FindStaticResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
                    converterParameter: "Height_LandscapeX_Margin_16"));
                storyImage.SetBinding(VisualElement.WidthRequestProperty, new Binding(
                    ".",
                    converter: FindStaticResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
                    converterParameter: "Width_Margin_16"));
                grid.Children.Add(storyImage);

                // No row is set, so the icon stays in row 0 with the image, and because it is
                // added later it is drawn centered on top of it.
                var playIcon = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = ImageSource.FromFile("play_icon.png"),
                    VerticalOptions = LayoutOptions.Center
                };
                var playTap = new TapGestureRecognizer();
                // The cell's own context is the item, so the binding climbs to the nearest
                // ancestor whose BindingContext is a StoryViewModel. The parameter binding then
                // hands the item itself to the command.
                playTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "PlayCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
                playTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                playIcon.GestureRecognizers.Add(playTap);
                grid.Children.Add(playIcon);

                var titleLabel = new Label
                {
                    Margin = new Thickness(16, 8, 16, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindStaticResource("LabelStyleBabyXxMedium") as Style,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                grid.Children.Add(titleLabel);

                var textLabel = new Label
                {
                    Margin = new Thickness(16, 8, 16, 16),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindStaticResource("LabelStyleNormalMedium") as Style,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(textLabel, 2);
                textLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                grid.Children.Add(textLabel);

                var separator = new BoxView
                {
                    Style = FindStaticResource("StoryItemSeparatorLineTopStyle") as Style
                };
                Grid.SetRow(separator, 3);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key. A missing key throws
        /// rather than returning null, so the failure surfaces while a cell is being built. A value
        /// of the wrong type still becomes null through the callers' "as" casts.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
