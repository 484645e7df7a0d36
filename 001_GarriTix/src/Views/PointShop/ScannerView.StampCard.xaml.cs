/*
 * Builds the stamp card for the scanner page in code: a rounded border wrapping a stack with a
 * title, a subtitle, a wrapping layout of stamps and a codes label. The subtitle binds to the
 * ancestor ScannerViewModel, while the stamps and codes bind by ScannerCarouselItem property names
 * to whatever binding context the border inherits. Styles are looked up by key through GetStyle.
 */
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.PointShop;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class ScannerView : BaseContentPage
{
    public ScannerView()
    {
        InitializeComponent();
    }

    private Border CreateStampCardView()
    {
        var border = new Border
        {
            Style = GetStyle("StandardBorderJustRundCornerStyle"),
            HeightRequest = 291d
        };

        var stack = new StackLayout
        {
            BackgroundColor = AppColors.Primary200Color,
            Spacing = 0d
        };

        var titleLabel = new Label
        {
            Text = AppResources.Stamp_Card,
            HorizontalOptions = LayoutOptions.Center,
            Style = GetStyle("LabelStyleBabyLarge"),
            TextColor = AppColors.Primary500Color,
            Margin = new Thickness(0d, 24d, 0d, 0d)
        };
        stack.Children.Add(titleLabel);

        var subtitleLabel = new Label
        {
            TextColor = AppColors.Primary500Color,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0d, 0d, 0d, 12d),
            Style = GetStyle("LabelStyleNormalMedium")
        };
        // Searching ancestors for a ScannerViewModel binding context lets the subtitle show
        // page-level text even when the card's own binding context is an item.
        subtitleLabel.SetBinding(Label.TextProperty, new Binding(
            nameof(ScannerViewModel.StampsSubtitle),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ScannerViewModel))));
        stack.Children.Add(subtitleLabel);

        var stampsLayout = new FlexLayout
        {
            Wrap = FlexWrap.Wrap,
            JustifyContent = FlexJustify.Center,
            Margin = new Thickness(24d, 0d),
            WidthRequest = 280d
        };
        stampsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ScannerCarouselItem.StampItems));
        // The template calls CreateStampItemView once for each entry in StampItems to build that
        // stamp's view.
        BindableLayout.SetItemTemplate(stampsLayout, new DataTemplate(CreateStampItemView));
        stack.Children.Add(stampsLayout);

        var codesLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(24d, 18d, 24d, 0d),
            Style = GetStyle("LabelStyleNormalMicro"),
            HorizontalTextAlignment = TextAlignment.Center
        };
        codesLabel.SetBinding(Label.TextProperty, nameof(ScannerCarouselItem.StampCodesLabelText));
        stack.Children.Add(codesLabel);

        border.Content = stack;
        return border;
    }

    /// <summary>
    /// Page resources are checked before application resources, so a page key overrides an app-wide
    /// one; a missing key or a non-Style value returns null.
    /// </summary>
    private Style GetStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value) && value is Style style)
            return style;
        // Comparing with true makes a null Application.Current fall through to null instead of
        // throwing.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true && value is Style appStyle)
            return appStyle;
        return null;
    }
}
