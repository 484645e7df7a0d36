using System.Globalization;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Converters
{
    // A photo book's last change date, for the binding's StringFormat.
    public class BookDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as PhotoBookV2)?.LastModifiedDate;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
