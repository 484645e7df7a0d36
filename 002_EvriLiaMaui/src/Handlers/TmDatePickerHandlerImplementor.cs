/*
 * Hides the Android underline under date pickers by making the native background tint transparent.
 * It affects date picker handlers that map after NoBorderNoUnderline has added the entry.
 */
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmDatePickerHandlerImplementor
{
    public static void NoBorderNoUnderline()
    {
        DatePickerHandler.Mapper.AppendToMapping("DatePickerHandlerNoBorderNoUnderline", (handler, _) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
        });
    }
}
