/*
 * Builds a data template whose items are 30-by-6 borders with 2-unit rounded corners. Each border
 * takes the style keyed "IndicatorBorderStyle", looked up first in the page's resources and then
 * in the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace GarriTix.Views.PointShop {
    public partial class ScannerView : global::EvriLia.Maui.Views.BaseContentPage {

        private DataTemplate CreateIndicatorTemplate() {
            // The factory runs for each item the template creates, so every indicator gets its own
            // Border and its own style lookup.
            return new DataTemplate(() => {
                var IndicatorStyle = new Border {
                    Margin = new Thickness(0d),
                    HeightRequest = 6d,
                    WidthRequest = 30d,
                };
                IndicatorStyle.StrokeShape = new RoundRectangle {
                    CornerRadius = new CornerRadius(2d, 2d, 2d, 2d),
                };
                // Style ends up null when neither dictionary has the key or its value isn't a
                // Style.
                IndicatorStyle.Style = FindStaticStyle("IndicatorBorderStyle");
                return IndicatorStyle;
            });
        }

        private Style FindStaticStyle(string key) {
            // The page's own entry wins over an application entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
