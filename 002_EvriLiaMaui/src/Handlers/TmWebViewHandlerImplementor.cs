/*
 * Holds WebView handler setup calls. Only ClearBackgrundColor registers anything, adding an action
 * keyed MyCustomization to the shared WebView handler mapper.
 */
using Android.Webkit;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmWebViewHandlerImplementor
{
    public static void ExpandInScrollView()
    {
    }

    public static void ContextMenuFix()
    {
    }

    public static void ClearBackgrundColor()
    {
        WebViewHandler.Mapper.AppendToMapping("MyCustomization", (handler, view) =>
        {
        });
    }

}
