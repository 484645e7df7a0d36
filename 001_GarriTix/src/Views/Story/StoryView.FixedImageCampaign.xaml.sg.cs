/*
 * Builds, in code, the item template for a story list, where each item is a grid holding a rounded
 * image, a centered title, a campaign button and a published label, all bound to the item's
 * properties. Styles are looked up by key through FindResource, so a key found in neither resource
 * set leaves that style null. The button's command comes from the nearest ancestor whose binding
 * context is a StoryViewModel.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Controls;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;

#nullable enable
namespace GarriTix.Views.Story;

public partial class StoryView : global::EvriLia.Maui.Views.BaseContentPage
{
    private DataTemplate CreateStoryItemTemplate()
    {
        // The factory runs for each item the list creates, so every item gets its own grid, name
        // scope and controls.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };
            grid.Style = FindResource("StoryItemGrid16X0Style") as Style;

            // A separate name scope for each grid lets every item register the name
            // "CampaignButton" without clashing with the other items.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 300d,
                HeightRequest = 168d
            };
            image.SetBinding(Image.SourceProperty, "ImageUrl");

            var border = new Border
            {
                Style = FindResource("StandardBorderJustRundCornerStyle") as Style,
                Content = image
            };
            // The border has no row set, so it sits in row 0; nothing is placed in row 2, and its
            // Auto height collapses to zero.
            grid.Children.Add(border);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindResource("LabelStyleBabyXxMedium") as Style,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            Grid.SetRow(titleLabel, 1);
            grid.Children.Add(titleLabel);

            var campaignButton = new TmButton
            {
                StyleId = "CampaignButton",
                Margin = new Thickness(0d, 16d, 0d, 0d),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ScaleX = 1d
            };
            nameScope.RegisterName("CampaignButton", campaignButton);
            Grid.SetRow(campaignButton, 3);
            // Unlike the other styles, the resource is passed without a cast to Style, so whatever
            // object the key holds is handed to the control as is.
            campaignButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
            campaignButton.SetBinding(TmButton.CommandProperty, new Binding(
                "CampaignTappedCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
            // The path "." binds the parameter to the whole item, so the command receives the item
            // object itself.
            campaignButton.SetBinding(TmButton.CommandParameterProperty, ".");
            campaignButton.SetValue(TmButton.IsValidProperty, true);
            campaignButton.SetBinding(TmButton.TitleTextProperty, "CampaignButtonText");
            grid.Children.Add(campaignButton);

            var publishedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = FindResource("LabelStyleNormalMicro") as Style
            };
            publishedLabel.SetBinding(Label.TextProperty, "Published");
            Grid.SetRow(publishedLabel, 4);
            grid.Children.Add(publishedLabel);

            return grid;
        });
    }

    /// <summary>
    /// Page resources win over application resources for the same key; the result is null when
    /// neither holds the key or when Application.Current is null.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
        {
            return appValue;
        }

        return null;
    }
}
