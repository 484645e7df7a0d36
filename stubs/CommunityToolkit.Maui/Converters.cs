// Stand-in for CommunityToolkit.Maui (not served here): the converters the app uses.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public enum TextCaseType { None, Upper, Lower, FirstUpper, FirstUpperRestLower }

public class TextCaseConverter : IValueConverter
{
    public string ConvertFrom(string value, TextCaseType? parameter = null, CultureInfo culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;
        if (string.IsNullOrEmpty(value))
            return value;
        return parameter switch
        {
            TextCaseType.Upper => value.ToUpper(culture),
            TextCaseType.Lower => value.ToLower(culture),
            TextCaseType.FirstUpper => value[..1].ToUpper(culture) + value[1..],
            TextCaseType.FirstUpperRestLower => value[..1].ToUpper(culture) + value[1..].ToLower(culture),
            _ => value
        };
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ConvertFrom(value as string, parameter as TextCaseType?, culture);
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

public class InvertedBoolConverter : IValueConverter
{
    /// <summary>
    /// Any value but a boxed false gives false here, in both directions; the toolkit's converter
    /// throws when the value is not a bool.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is false;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is false;
}

public class ItemSelectedEventArgsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as SelectedItemChangedEventArgs)?.SelectedItem;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
