/*
 * XAML markup extension that loads its Source string as an embedded image resource from this
 * class's own assembly; a null Source yields null.
 */
using System.Reflection;

namespace GarriTix.Helpers;

[ContentProperty(nameof(Source))]
public class ImageResourceExtension : IMarkupExtension
{
    public string Source { get; set; }
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        if (Source == null)
        {
            return null;
        }

        var imageSource = ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        return imageSource;
    }
}
