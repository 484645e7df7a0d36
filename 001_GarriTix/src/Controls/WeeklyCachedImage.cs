/*
 * Image that builds its Source from the URL string bound to CachedSource, caching the download for
 * 7 days.
 */
namespace GarriTix.Controls
{
    public class WeeklyCachedImage : Image
    {
        public static readonly BindableProperty CachedSourceProperty =
                                                        BindableProperty.Create("CachedSource", typeof(string), typeof(WeeklyCachedImage), "", BindingMode.OneWay, propertyChanged: CachedSourcePropertyChanged);

        public string CachedSource
        {
            get => (string)GetValue(CachedSourceProperty);
            set => SetValue(CachedSourceProperty, value);
        }

        private static void CachedSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var uri = (WeeklyCachedImage)bindable;
            // A null or empty string leaves the current Source in place, and a malformed URL makes
            // the Uri constructor throw with no catch here, unlike the monthly variant.
            if (newValue as string is string imageUrl && !string.IsNullOrEmpty(imageUrl))
            {
                uri.Source = new UriImageSource { Uri = new Uri(imageUrl), CachingEnabled = true, CacheValidity = TimeSpan.FromDays(7) };
            }
        }
    }
}
