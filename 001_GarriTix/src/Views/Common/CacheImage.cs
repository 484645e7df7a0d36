// Image of a product card, with the cache identifier and prefix the products page sets on it.
namespace GarriTix.Views.Common;

public class CacheImage : Image
{
    public static readonly BindableProperty CacheIdentifierProperty = BindableProperty.Create(nameof(CacheIdentifier), typeof(object), typeof(CacheImage));

    public object CacheIdentifier
    {
        get => GetValue(CacheIdentifierProperty);
        set => SetValue(CacheIdentifierProperty, value);
    }

    public string CachePrefix { get; set; } = "";
}
