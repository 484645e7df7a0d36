/*
 * XAML markup extension that turns an embedded resource name into an ImageSource, looking the
 * resource up in the assembly that holds this class.
 */
using System.Reflection;
using System.Xml;
using Microsoft.Maui.Controls.Xaml;

namespace EvriLia.Maui.Helpers;

/// <summary>
/// ContentProperty lets XAML pass the resource name as the extension's unnamed argument.
/// </summary>
[ContentProperty(nameof(Source))]
public class ImageResourceExtension : IMarkupExtension<ImageSource>
{
    public string Source { get; set; } = "";

    public ImageSource ProvideValue(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(Source))
        {
            var lineInfoProvider = serviceProvider.GetService(typeof(IXmlLineInfoProvider)) as IXmlLineInfoProvider;
            // When the service provider gives no line info, an empty XmlLineInfo is used so that
            // the parse exception can still be built.
            IXmlLineInfo lineInfo = lineInfoProvider != null ? lineInfoProvider.XmlLineInfo : new XmlLineInfo();
            throw new XamlParseException("ImageResourceExtension requires Source property to be set", lineInfo);
        }
        // Source must be the full manifest resource name in this assembly, not a file path.
        return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
    }

    /// <summary>
    /// The XAML loader calls this non-generic entry point, which forwards to the typed method.
    /// </summary>
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
    {
        return ((IMarkupExtension<ImageSource>)this).ProvideValue(serviceProvider);
    }
}
