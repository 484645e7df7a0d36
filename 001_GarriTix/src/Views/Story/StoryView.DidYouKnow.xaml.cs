/*
 * Builds, in code, the row template for a list of story items: each row is a ViewCell whose
 * single-column grid stacks an image, a title, a body text, a likes icon with its count, and a
 * separator line, each bound to a StoryItem property. Styles are looked up by key through
 * GetStaticResource, first in the page's resources and then in the application's. Two labels are
 * registered by name in a scope owned by the cell, so they can be looked up by name within that
 * row.
 */
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class StoryView : BaseContentPage
{
    private StoryViewModel _viewModel = null;

    private DataTemplate CreateStoryItemTemplate()
    {
        // The factory runs once for each cell the list creates, so every row gets its own controls
        // and its own name scope.
        return new DataTemplate(() =>
        {
            var cell = new ViewCell();
            var nameScope = new NameScope();
            // A fresh scope per cell keeps the names "XText" and "LikesLabel" unique per row;
            // registering the same name twice in one scope throws.
            NameScope.SetNameScope(cell, nameScope);

            // Row 3 receives no child, and because it is Auto-sized it collapses to zero height.
            var grid = new Grid
            {
                Style = (Style)GetStaticResource("StoryItemGrid16X0Style"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star)
                }
            };

            var image = new Image
            {
                Margin = new Thickness(24),
                Aspect = Aspect.AspectFit
            };
            image.SetBinding(Image.SourceProperty, nameof(StoryItem.ImageUrl));
            grid.Add(image, 0, 0);

            var titleLabel = new Label
            {
                Margin = new Thickness(25, 0, 25, 8),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)GetStaticResource("LabelStyleBabyXxMedium"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
            grid.Add(titleLabel, 0, 1);

            var textLabel = new Label
            {
                StyleId = "XText",
                Margin = new Thickness(15, 8, 15, 8),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("LabelStyleNormalMedium"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nameScope.RegisterName("XText", textLabel);
            textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
            grid.Add(textLabel, 0, 2);

            // Two Auto columns place the icon and the count side by side within a fixed
            // 30-unit-high row.
            var likesGrid = new Grid
            {
                Margin = new Thickness(16, 0, 16, 4),
                BackgroundColor = Colors.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(30))
                }
            };

            var likesIcon = new Label
            {
                IsVisible = true,
                Style = (Style)GetStaticResource("LabelStyleIconFontMedium"),
                Text = "\uEA29"
            };
            // The glyph is fixed; only its colour comes from the item, through LikesImageColor.
            likesIcon.SetBinding(Label.TextColorProperty, nameof(StoryItem.LikesImageColor));
            likesGrid.Add(likesIcon, 0, 0);

            var likesLabel = new Label
            {
                StyleId = "LikesLabel",
                IsVisible = true,
                Style = (Style)GetStaticResource("LabelStyleBoldSmall"),
                TextColor = AppColors.Primary500Color,
                VerticalOptions = LayoutOptions.Center
            };
            nameScope.RegisterName("LikesLabel", likesLabel);
            likesLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Likes));
            likesGrid.Add(likesLabel, 1, 0);

            // The likes row sits in grid row 4, leaving row 3 empty.
            grid.Add(likesGrid, 0, 4);

            var separator = new BoxView
            {
                Style = (Style)GetStaticResource("StoryItemSeparatorLineTopStyle")
            };
            grid.Add(separator, 0, 5);

            cell.View = grid;
            return cell;
        });
    }

    /// <summary>
    /// A page-level key wins over an application-wide one with the same name; null is returned when
    /// neither holds the key or no Application exists.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
