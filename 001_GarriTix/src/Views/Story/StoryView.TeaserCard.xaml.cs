/*
 * Builds, in code, the list cell that shows one story item. The cell is a four-row grid holding an
 * icon glyph, a tilted teaser word drawn over it, the story text, the publish date and a separator
 * line. Each style is fetched by key through LookUpStaticResource. Text and date are bound
 * one-time to a StoryItem, so each cell's BindingContext must be a StoryItem, and later changes to
 * it are not shown.
 */
#pragma warning disable CS1591

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Views.Story
{
    public partial class StoryView : global::EvriLia.Maui.Views.BaseContentPage
    {
        private ViewCell CreateStoryItemCell()
        {
            // The rows, top to bottom, are auto, auto, a fixed 30 units, then auto.
            var grid = new Grid
            {
                Style = LookUpStaticResource("StoryItemGrid16X0Style") as Style,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(30d)),
                    new RowDefinition(GridLength.Auto))
            };

            // No row is set, so the icon sits in row 0 by default.
            var iconLabel = new Label
            {
                Text = "\uEA20",
                Margin = new Thickness(0d),
                HorizontalOptions = LayoutOptions.Center,
                LineHeight = 1d,
                Style = LookUpStaticResource("LabelStyleIconFontXxxLarge") as Style,
                VerticalOptions = LayoutOptions.Center
            };
            grid.Children.Add(iconLabel);

            // Also in row 0, and it is added after the icon, so it is drawn on top of it.
            var teaserLabel = new Label
            {
                Rotation = -15d,
                Margin = new Thickness(0d, 0d, 0d, 0d),
                LineHeight = 1d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = AppColors.WhiteColor,
                Style = LookUpStaticResource("LabelStyleBabyMedium") as Style,
                Text = AppResources.Psst,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(teaserLabel, 0);
            grid.Children.Add(teaserLabel);

            var textLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = LookUpStaticResource("LabelStyleNormalMedium") as Style,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(textLabel, 1);
            Grid.SetColumn(textLabel, 0);
            // The getter returns the value with true, meaning the path resolved. With no setter
            // and no change handlers, Text is read once when the context is set.
            textLabel.SetBinding(Label.TextProperty, new TypedBinding<StoryItem, string>(item => (item.Text, true), null, null)
            {
                Mode = BindingMode.OneTime
            });
            grid.Children.Add(textLabel);

            var publishedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = LookUpStaticResource("LabelStyleNormalMicro") as Style,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Row 2 is the fixed 30-unit row, so the date gets at most that height.
            Grid.SetRow(publishedLabel, 2);
            publishedLabel.SetBinding(Label.TextProperty, new TypedBinding<StoryItem, string>(item => (item.Published, true), null, null)
            {
                Mode = BindingMode.OneTime
            });
            grid.Children.Add(publishedLabel);

            var separator = new BoxView
            {
                Style = LookUpStaticResource("StoryItemSeparatorLineTopStyle") as Style
            };
            Grid.SetRow(separator, 3);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Page resources win over application resources when both hold the key.
        /// </summary>
        private object LookUpStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            // A missing key yields null, so the `as Style` casts give null and those views keep
            // their default look.
            return null;
        }
    }
}
#pragma warning restore CS1591
