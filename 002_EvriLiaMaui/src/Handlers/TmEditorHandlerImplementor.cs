/*
 * Hides the Android underline on editors by tinting the native background transparent, using a
 * mapping entry keyed TmEditorHandler on the editor handler's mapper.
 */
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmEditorHandlerImplementor
{
    public static void NoBorderNoUnderline()
    {
        EditorHandler.Mapper.AppendToMapping("TmEditorHandler", (handler, _) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
        });
    }
}
