using System.Globalization;

namespace EvriLia.Maui.Converters;

// Image source from a string: a web address, an embedded resource name (found in any loaded assembly) or a file path.
public class TmStringToImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string source || string.IsNullOrEmpty(source))
            return null;
        if (source.StartsWith("http://") || source.StartsWith("https://"))
            return ImageSource.FromUri(new Uri(source));
        var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(source));
        return assembly != null ? ImageSource.FromResource(source, assembly) : ImageSource.FromFile(source);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

// The first message of a validation error list, or empty.
public class TmFirstValidationErrorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as IEnumerable<string>)?.FirstOrDefault() ?? "";

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
