/*
 * Builds, in code, the card shown for one photo book in the products list: a bordered grid holding
 * a first-page thumbnail, a placed-order icon, title, progress and status text, and a menu icon.
 * Layout and text values bind to the item that becomes the card's binding context, while both tap
 * commands come from the nearest ancestor whose binding context is a MyProductsViewModel and
 * receive the item itself as their parameter. Styles and the image converter are fetched through
 * FindStaticResource, so every key used here must exist in page or application resources before a
 * card is built.
 */
#nullable disable

using System.Collections.Generic;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsView : BaseContentPage
{
    /// <summary>
    /// Creates a new card on each call; nothing is cached, so every item gets its own element tree
    /// and bindings.
    /// </summary>
    private View CreatePhotoBookItemView()
    {
        var itemBorder = new Border();
        // Each card gets its own name scope, so the names "HasPlacedOrderImage" and "progress" can
        // be registered again on every card built without clashing.
        var nameScope = new NameScope();
        NameScope.SetNameScope(itemBorder, nameScope);

        itemBorder.Margin = new Thickness(16, 8, 16, 0);
        // Card height and width follow the item's ThumbnailHeight and ThumbnailWidth values rather
        // than fixed sizes.
        itemBorder.SetBinding(VisualElement.HeightRequestProperty, new Binding("ThumbnailHeight"));
        itemBorder.SetBinding(VisualElement.WidthRequestProperty, new Binding("ThumbnailWidth"));
        itemBorder.Style = (Style)FindStaticResource("StandardBorderJustRundCornerStyle");

        // Columns are Auto for the thumbnail, Star for the details, which take whatever width is
        // left, and Auto for the menu icon. Children given no row or column land in row 0, column
        // 0.
        var grid = new Grid
        {
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8, 8, 8, 8),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            ColumnSpacing = 16,
            BackgroundColor = AppColors.Beige300Color
        };

        var showPhotoBookTap = new TapGestureRecognizer();
        // FindAncestorBindingContext walks up the visual tree to the first ancestor whose
        // BindingContext is a MyProductsViewModel, so the command lives on the page's view model
        // while "." hands it the tapped item.
        showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("ShowPhotoBookCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
        showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(showPhotoBookTap);

        // Thumbnail of the first page
        var thumbnailBorder = new Border
        {
            HeightRequest = 72,
            WidthRequest = 72
        };
        thumbnailBorder.Style = (Style)FindStaticResource("StandardBorderJustRundCorner4Style");
        // The thumbnail and the other non-menu children are input transparent, so a tap anywhere
        // on them reaches the grid's ShowPhotoBookCommand recognizer.
        thumbnailBorder.InputTransparent = true;

        var thumbnailImage = new Image
        {
            Aspect = Aspect.Fill,
            HorizontalOptions = LayoutOptions.Center
        };
        thumbnailImage.SetBinding(Image.SourceProperty,
            new Binding("FirstPageImage", converter: (IValueConverter)FindStaticResource("TmStringToImageSourceConverter")));
        thumbnailImage.VerticalOptions = LayoutOptions.End;
        thumbnailImage.InputTransparent = true;
        thumbnailBorder.Content = thumbnailImage;
        grid.Children.Add(thumbnailBorder);

        // Check mark shown when an order has been placed
        var placedOrderLabel = new Label();
        ((INameScope)nameScope).RegisterName("HasPlacedOrderImage", placedOrderLabel);
        placedOrderLabel.StyleId = "HasPlacedOrderImage";
        // The label has no column set, so it shares column 0 with the thumbnail. With Start
        // alignment it sits in the top-left corner over the thumbnail, and because it is added
        // later it is drawn above it.
        Grid.SetRowSpan(placedOrderLabel, 2);
        placedOrderLabel.Margin = new Thickness(5);
        placedOrderLabel.InputTransparent = true;
        placedOrderLabel.BackgroundColor = Colors.Transparent;
        placedOrderLabel.HorizontalOptions = LayoutOptions.Start;
        placedOrderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPlacedOrder"));
        placedOrderLabel.TextColor = AppColors.SuccessColor;
        placedOrderLabel.Style = (Style)FindStaticResource("LabelStyleIconFontLarge");
        // The escaped string is a glyph from the icon font that the LabelStyleIconFontLarge style
        // is expected to set.
        placedOrderLabel.Text = "\uEA52";
        placedOrderLabel.VerticalOptions = LayoutOptions.Start;
        grid.Children.Add(placedOrderLabel);

        // Title, progress and status
        var detailsStack = new VerticalStackLayout();
        Grid.SetColumn(detailsStack, 1);
        detailsStack.InputTransparent = true;
        detailsStack.Padding = new Thickness(0, 0, 0, 4);
        // Spans the star column, so long titles are cut off with an ellipsis by TailTruncation
        // instead of pushing the menu icon aside.
        detailsStack.VerticalOptions = LayoutOptions.CenterAndExpand;

        var titleLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            InputTransparent = true,
            TextColor = AppColors.Primary500Color
        };
        titleLabel.Style = (Style)FindStaticResource("LabelStyleBabyMedium");
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        detailsStack.Children.Add(titleLabel);

        var progressBar = new TmProgressBar();
        ((INameScope)nameScope).RegisterName("progress", progressBar);
        progressBar.StyleId = "progress";
        progressBar.InputTransparent = true;
        progressBar.Margin = new Thickness(0, 8, 8, 0);
        progressBar.SetBinding(TmProgressBar.PercentageProperty, new Binding("PercentageDone"));
        // Hides the percentage text so only the bar reflects PercentageDone.
        progressBar.SetValue(TmProgressBar.ShowProcentTextProperty, false);
        progressBar.Style = (Style)FindStaticResource("GradientProgressBarBaseStyle");
        detailsStack.Children.Add(progressBar);

        var statusLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            MaxLines = 2,
            InputTransparent = true
        };
        statusLabel.Style = (Style)FindStaticResource("LabelStyleNormalSmall");
        statusLabel.SetBinding(Label.TextProperty, new Binding("StatusTextOverView"));
        detailsStack.Children.Add(statusLabel);
        grid.Children.Add(detailsStack);

        // Menu icon
        var menuLabel = new Label();
        Grid.SetColumn(menuLabel, 2);
        menuLabel.WidthRequest = 30;
        menuLabel.VerticalTextAlignment = TextAlignment.Center;
        menuLabel.TextColor = AppColors.Gray900Color;
        // The menu icon is the only child here that is not input transparent, so its own
        // recognizer receives taps and raises PhotoBookMenuCommand with the item.
        menuLabel.InputTransparent = false;
        menuLabel.HorizontalOptions = LayoutOptions.End;
        menuLabel.HorizontalTextAlignment = TextAlignment.Center;
        menuLabel.Text = "\uEA4F";
        // The font is set directly rather than through a style, and the glyph below depends on it.
        menuLabel.FontFamily = "BrivanoIconsFont";

        var menuTap = new TapGestureRecognizer();
        menuTap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("PhotoBookMenuCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
        menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        menuLabel.GestureRecognizers.Add(menuTap);
        grid.Children.Add(menuLabel);

        itemBorder.Content = grid;
        return itemBorder;
    }

    /// <summary>
    /// Looks in the page's own Resources first, then in Application.Current.Resources. A key that
    /// is found in neither place throws instead of returning null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // Failing here means a missing style or converter key surfaces when the card is built,
        // rather than through the cast at the call site.
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
