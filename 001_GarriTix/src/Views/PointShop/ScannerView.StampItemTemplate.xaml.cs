/*
 * Builds the stamp item template for the scanner page in code. Each item is a grid holding two
 * stacked font icons: one is visible when the bound item's IsSelected is true, the other when
 * IsNotSelected is true. Style resources come from FindResource, which checks the page first and
 * then the application. Back presses are passed to the view model and consumed.
 */
using GarriTix.Models;
using GarriTix.Models.Local;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Extensions;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScannerView : BaseContentPage
{
    /// <summary>
    /// Returning true marks the back press as handled, so the platform does not pop the page
    /// itself, and navigation is left to vm.OnBackPressed.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        vm.OnBackPressed();
        return true;
    }

    private DataTemplate CreateStampItemTemplate()
    {
        // The factory runs once for each item the template creates, so every item gets its own
        // grid and icons, with bindings resolved against that item's BindingContext.
        return new DataTemplate(() =>
        {
            var grid = new Grid();

            var selectedIcon = new TmFontIcon();
            selectedIcon.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
            selectedIcon.SetValue(TmFontIcon.BackgroundFontImageProperty, "\uEA20");
            selectedIcon.SetValue(TmFontIcon.BackgroundIconStyleProperty, FindResource("LabelStyleIconFontXxLarge"));
            selectedIcon.SetValue(TmFontIcon.BackgroundFontImageColorProperty, AppColors.Primary500Color);
            selectedIcon.SetValue(TmFontIcon.ForegroundFontImageProperty, "\uEA1C");
            selectedIcon.SetValue(TmFontIcon.ForegroundFontImageColorProperty, AppColors.WhiteColor);
            selectedIcon.SetValue(TmFontIcon.ForegroundIconStyleProperty, FindResource("LabelStyleIconFontLarge"));
            // Both icons share one grid cell, so exactly one should show only while IsSelected and
            // IsNotSelected stay opposite; if both were true, the icons would overlap.
            selectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScannerStampItem.IsSelected)));
            selectedIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            selectedIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(selectedIcon);

            var notSelectedIcon = new TmFontIcon();
            notSelectedIcon.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
            notSelectedIcon.SetValue(TmFontIcon.BackgroundFontImageProperty, "\uEA1A");
            notSelectedIcon.SetValue(TmFontIcon.BackgroundIconStyleProperty, FindResource("LabelStyleIconFontXxLarge"));
            notSelectedIcon.SetValue(TmFontIcon.BackgroundFontImageColorProperty, AppColors.Primary500Color);
            notSelectedIcon.SetValue(TmFontIcon.ForegroundFontImageProperty, "\uEA1C");
            // Unlike the selected icon, the foreground glyph uses the same colour as the
            // background glyph.
            notSelectedIcon.SetValue(TmFontIcon.ForegroundFontImageColorProperty, AppColors.Primary500Color);
            notSelectedIcon.SetValue(TmFontIcon.ForegroundIconStyleProperty, FindResource("LabelStyleIconFontLarge"));
            notSelectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScannerStampItem.IsNotSelected)));
            notSelectedIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            notSelectedIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(notSelectedIcon);

            return grid;
        });
    }

    private object FindResource(string key)
    {
        // Page resources are checked first, so a page key hides an application key of the same
        // name.
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        // A missing key gives null, which then goes to SetValue for the icon style properties.
        return null;
    }
}
