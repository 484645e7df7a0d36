/*
 * Builds in code the template for one photo-book card in a list: a bordered grid holding a
 * thumbnail, an order indicator, a truncated title and a menu glyph. Visual elements bind to
 * properties of the item in their binding context. The two tap gestures instead bind their
 * commands to the nearest ancestor binding context of type MyProductsViewModel, and each passes
 * the item itself as the command parameter. Styles and the image converter are looked up by key
 * through GetResource, which checks the page's resources before the application's.
 */
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services.PageNavigationService;
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsView : BaseContentPage
{
    public MyProductsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The factory lambda builds a fresh set of controls and gesture recognizers each time the
    /// template is instantiated, so cards share no state. If a style key is not found, GetResource
    /// returns null, the `as Style` cast yields null and the element keeps its default style.
    /// </summary>
    private DataTemplate CreatePhotoBookItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var itemBorder = new Border
            {
                Margin = new Thickness(16, 8, 16, 0),
                Style = GetResource("StandardBorderJustRundCornerStyle") as Style
            };
            // Card height and width come from the item's ThumbnailHeight and ThumbnailWidth, so
            // each item can size its own card.
            itemBorder.SetBinding(VisualElement.HeightRequestProperty, "ThumbnailHeight");
            itemBorder.SetBinding(VisualElement.WidthRequestProperty, "ThumbnailWidth");

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnSpacing = 16,
                BackgroundColor = AppColors.Beige300Color
            };

            var showPhotoBookTap = new TapGestureRecognizer();
            // The command lives on the page's view model, not on the item, so it is found by
            // walking up to the ancestor MyProductsViewModel context. The "." parameter on the
            // next line hands the whole item to the command.
            showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("ShowPhotoBookCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
            showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            grid.GestureRecognizers.Add(showPhotoBookTap);

            // The thumbnail and its image are input-transparent, so taps on them reach the grid's
            // recognizer.
            var thumbnailBorder = new Border
            {
                HeightRequest = 72,
                WidthRequest = 72,
                Style = GetResource("StandardBorderJustRundCorner4Style") as Style,
                InputTransparent = true
            };

            var thumbnailImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            // FirstPageImage goes through the converter resource. If that key is missing, the
            // binding gets a null converter.
            thumbnailImage.SetBinding(Image.SourceProperty,
                new Binding("FirstPageImage", converter: GetResource("TmStringToImageSourceConverter") as IValueConverter));
            thumbnailBorder.Content = thumbnailImage;
            grid.Children.Add(thumbnailBorder);

            var hasPlacedOrderImage = new Label
            {
                StyleId = "HasPlacedOrderImage",
                Margin = new Thickness(5),
                InputTransparent = true,
                BackgroundColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = AppColors.SuccessColor,
                Style = GetResource("LabelStyleIconFontLarge") as Style,
                Text = "\uEA52",
                VerticalOptions = LayoutOptions.Start
            };
            // This label sets no row or column, so it sits in row 0, column 0 and spans both rows.
            // It overlays the thumbnail cell and shows only while HasPlacedOrder is true.
            Grid.SetRowSpan(hasPlacedOrderImage, 2);
            hasPlacedOrderImage.SetBinding(VisualElement.IsVisibleProperty, "HasPlacedOrder");
            grid.Children.Add(hasPlacedOrderImage);

            var titleStack = new VerticalStackLayout
            {
                InputTransparent = true,
                Padding = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The title goes in the star-sized middle column, so it takes the width left over by
            // the two Auto columns, and long titles are cut at the tail.
            Grid.SetColumn(titleStack, 1);

            var titleLabel = new Label
            {
                LineHeight = 1,
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true,
                TextColor = AppColors.Primary500Color,
                Style = GetResource("LabelStyleBabyMedium") as Style
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleStack.Children.Add(titleLabel);
            grid.Children.Add(titleStack);

            var menuLabel = new Label
            {
                WidthRequest = 30,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = AppColors.Gray900Color,
                InputTransparent = false,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uEA4F",
                FontFamily = "BrivanoIconsFont"
            };
            Grid.SetColumn(menuLabel, 2);

            // The menu command is resolved the same way as the card tap and also receives the item
            // as its parameter.
            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("PhotoBookMenuCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
            menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            menuLabel.GestureRecognizers.Add(menuTap);
            grid.Children.Add(menuLabel);

            itemBorder.Content = grid;
            return itemBorder;
        });
    }

    /// <summary>
    /// If neither dictionary has the key, or Application.Current is null, the method returns null.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        var appResources = Application.Current?.Resources;
        if (appResources != null && appResources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
