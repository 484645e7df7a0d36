/*
 * WebView whose constructor makes its background transparent so content beneath shows through.
 */
using Microsoft.Maui.Graphics;

namespace EvriLia.Maui.Controls;

public class TmExtendedWebView : WebView
{
    public TmExtendedWebView()
    {
        this.BackgroundColor = Colors.Transparent;
    }
}
