/*
 * Builds the row template for a campaign entry in the story list. Each row is a grid that shows
 * the item's title, campaign text, a call-to-action button, the publish date and a separator line.
 * The button's command comes from the enclosing StoryViewModel, and the tapped item is passed
 * along as the parameter. Styles are resolved by key, first from the page and then from the
 * application.
 */
using GarriTix.Models;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.Settings;
using GarriTix.Utils;
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {
        private DataTemplate CreateCampaignItemTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every row gets its
            // own grid and controls. The bindings then resolve against that row's StoryItem
            // binding context.
            return new DataTemplate(() =>
            {
                // Row sizing: the title takes the leftover height (star), the campaign text sizes
                // to its content, the button gets a fixed 80 and the publish date a fixed 35.
                var grid = new Grid
                {
                    Style = FindResource("StoryItemGrid16X0Style") as Style,
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(new GridLength(80)),
                        new RowDefinition(new GridLength(35)),
                        new RowDefinition(GridLength.Auto)),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Star))
                };

                var titleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindResource("LabelStyleBabyXxMedium") as Style,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(titleLabel, 0);
                // Binding paths use nameof, so renaming a StoryItem property breaks the build
                // instead of silently breaking the binding.
                titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
                grid.Children.Add(titleLabel);

                var campaignTextLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindResource("LabelStyleNormalMedium") as Style,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(campaignTextLabel, 1);
                campaignTextLabel.SetBinding(Label.TextProperty, nameof(StoryItem.CampaignText));
                grid.Children.Add(campaignTextLabel);

                var campaignButton = new TmButton
                {
                    StyleId = "CampaignButton",
                    Margin = new Thickness(0, 16, 0, 0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    ScaleX = 1,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(campaignButton, 2);
                campaignButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
                // The cell's binding context is the StoryItem, not the view model.
                // FindAncestorBindingContext walks up the visual tree to the nearest ancestor
                // whose BindingContext is a StoryViewModel and binds to its command there.
                campaignButton.SetBinding(TmButton.CommandProperty, new Binding(
                    nameof(StoryViewModel.CampaignTappedCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
                // The "." path passes the whole StoryItem as the command parameter, so the command
                // knows which campaign was tapped.
                campaignButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
                campaignButton.SetValue(TmButton.IsValidProperty, true);
                campaignButton.SetBinding(TmButton.TitleTextProperty, nameof(StoryItem.CampaignButtonText));
                grid.Children.Add(campaignButton);

                var publishedLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Style = FindResource("LabelStyleNormalMicro") as Style
                };
                Grid.SetRow(publishedLabel, 3);
                publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
                grid.Children.Add(publishedLabel);

                var separator = new BoxView
                {
                    Style = FindResource("StoryItemSeparatorLineTopStyle") as Style
                };
                Grid.SetRow(separator, 5);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Looks up a resource in the page's own dictionary first, then in the application's. It
        /// returns null when neither has the key, so the callers' "as Style" casts yield null and
        /// those elements keep their default look.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;

            // Application.Current is checked first so a lookup made with no current application
            // returns null instead of throwing.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
