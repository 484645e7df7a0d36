/*
 * Image whose Source is built from a URL string bound to CachedSource, with the download cached
 * for 30 days. A null or empty string leaves the current Source unchanged. Any exception while
 * building the source, such as a malformed URL rejected by the Uri constructor, is reported
 * through the log service resolved from ServiceHelper rather than thrown.
 */
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Controls
{
    public class MonthlyCachedImage : Image
    {
        public static readonly BindableProperty CachedSourceProperty =
                                                        BindableProperty.Create("CachedSource", typeof(string), typeof(MonthlyCachedImage), "", BindingMode.OneWay, propertyChanged: CachedSourcePropertyChanged);

        public string CachedSource
        {
            get => (string)GetValue(CachedSourceProperty);
            set => SetValue(CachedSourceProperty, value);
        }

        private static void CachedSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var uri = (MonthlyCachedImage)bindable;
            try
            {
                if (newValue as string is string imageUrl && !string.IsNullOrEmpty(imageUrl))
                {
                    uri.Source = new UriImageSource { Uri = new Uri(imageUrl), CachingEnabled = true, CacheValidity = TimeSpan.FromDays(30) };
                }
            }
            catch (Exception ex)
            {
                // Repeats the null and empty check, so the report carries the URL when one was
                // given and the text No URL otherwise.
                var imageUrl = newValue as string is string newImageUrl && !string.IsNullOrEmpty(newImageUrl) ? newValue.ToString() : "No URL";

                ServiceHelper.GetService<ILogService>().ReportError(ex, new Dictionary<string, object>()
                {
                    { "Info", $"Error in CachedSourcePropertyChanged in CachedImage" },
                    { "ImageUrl", imageUrl ?? string.Empty },
                });
            }
        }
    }
}
