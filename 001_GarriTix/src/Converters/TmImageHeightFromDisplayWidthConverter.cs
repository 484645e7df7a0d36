/*
 * Turns the main display's pixel width, divided by its density, into a size in device-independent
 * units, then trims and divides it using tokens read from the string parameter. A null or
 * non-string parameter fails at the cast.
 */
using System.Globalization;

namespace GarriTix.Converters
{
    // Size from the display width; the parameter reads Width|Height[_Dev_N][_<Landscape ratio>]_Margin_M (M on each side, Height is 2:3 of the width).
    public class TmImageHeightFromDisplayWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = ((string)parameter).Split('_');
            var size = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

            var margin = Array.IndexOf(parts, "Margin");
            if (margin >= 0)
                size -= 2 * double.Parse(parts[margin + 1], CultureInfo.InvariantCulture);

            var dev = Array.IndexOf(parts, "Dev");
            if (dev >= 0)
                size /= double.Parse(parts[dev + 1], CultureInfo.InvariantCulture);

            // Example: a 1080-pixel display at density 3 gives 360. With "Height_Dev_2_Margin_10",
            // the margin first takes off 20 (340), Dev halves it (170), and Height returns 170 * 2
            // / 3 ≈ 113.3.
            return parts[0] == "Height" ? size * 2 / 3 : size;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
