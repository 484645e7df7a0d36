/*
 * Makes the native search bar's background tint transparent, which hides its Android underline. It
 * is registered under SearchBarHandlerNoBorderNoUnderline on the search bar handler's mapper.
 */
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmSearchBarHandlerImplementor
{
    public static void NoBorderNoUnderline()
    {
        SearchBarHandler.Mapper.AppendToMapping("SearchBarHandlerNoBorderNoUnderline", (handler, _) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
        });
    }
}
