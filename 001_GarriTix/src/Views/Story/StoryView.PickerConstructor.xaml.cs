/*
 * Sets up the story page: the view model is handed this page, then becomes its binding context.
 * The constructor then builds, in code, the row template for StoryPicker. Each row is a two-column
 * grid with a fixed icon glyph on the left and the item's ItemTitle text on the right.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using GarriTix.Models.Store.Banner;
using GarriTix.Models.Switcher;
using GarriTix.Services.Common;
using GarriTix.Services.Common.Banners;
using GarriTix.Services.Common.WebApi;
using GarriTix.ViewHandlers;
using GarriTix.ViewModels.Main;
using GarriTix.ViewModels.Story;
using Microsoft.Maui.Graphics.Platform;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Resources.Fonta;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services.Mvvm;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    public StoryView(StoryViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        // The view model gets its reference to this page before BindingContext is assigned and
        // bindings start to resolve.
        viewModel.SetView(this);
        BindingContext = viewModel;

        // The factory runs once per displayed item, so every row gets its own grid and labels.
        var pickItemTemplate = new DataTemplate(() =>
        {

            var container = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }, // Icon column
                    new ColumnDefinition { Width = GridLength.Star }  // Text column
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 16,

            };

            var iconLabel = new Label
            {
                Text = "\uEA29",
                TextColor = AppColors.Primary500Color,
                Margin = new Thickness(0, 0, 8, 0),
                Style = (Style)Application.Current.Resources["LabelStyleIconFontMicro"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };

            var textLabel = new Label
            {
                LineHeight = 1,
                Style = (Style)Application.Current.Resources["LabelStyleNormalMedium"],
                TextColor = Colors.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
            };

            // The path resolves against each item's binding context, so an item without ItemTitle
            // shows empty text.
            textLabel.SetBinding(Label.TextProperty, new Binding("ItemTitle"));

            container.Children.Add(iconLabel);
            // Column 0 is Auto-sized to the glyph plus its 8-unit right margin, and column 1
            // (Star) takes the remaining width.
            Grid.SetColumn(iconLabel, 0);

            container.Children.Add(textLabel);
            Grid.SetColumn(textLabel, 1);


            return container;
        });


        // Assigned after InitializeComponent, which creates the StoryPicker field from the XAML.
        StoryPicker.ItemTemplate = pickItemTemplate;
    }
}
