/*
 * Formats a DateTime with the binding culture's short date pattern ("d"). Any other value,
 * including null, is returned unchanged, so the binding shows it as is.
 */
using System.Globalization;

namespace GarriTix.Converters
{
    // A date as the culture's short date.
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is DateTime date ? date.ToString("d", culture) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
