/*
 * Image that loads its Source from the URL string bound to CachedSource with caching disabled, so
 * the image is not kept in the URI image cache.
 */
namespace GarriTix.Controls
{
    public class NoCacheImage : Image
    {
        public static readonly BindableProperty CachedSourceProperty =
                                                        BindableProperty.Create("CachedSource", typeof(string), typeof(NoCacheImage), "", BindingMode.OneWay, propertyChanged: CachedSourcePropertyChanged);

        public string CachedSource
        {
            get => (string)GetValue(CachedSourceProperty);
            set => SetValue(CachedSourceProperty, value);
        }

        private static void CachedSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var uri = (NoCacheImage)bindable;
            // A null or empty string keeps the previous Source, and a malformed URL throws from
            // the Uri constructor with no catch here.
            if (newValue as string is string imageUrl && !string.IsNullOrEmpty(imageUrl))
            {
                uri.Source = new UriImageSource { Uri = new Uri(imageUrl), CachingEnabled = false };
            }
        }
    }
}
