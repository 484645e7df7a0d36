/*
 * Hides the Android underline on pickers by making the native background tint transparent. The
 * mapping key reads DatePickerHandlerNoBorderNoUnderline, but it is added to the picker handler's
 * own mapper.
 */
using Android.Content.Res;
using Android.Graphics;
using EvriLia.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmPickerHandlerImplementor
{
    public static void NoBorderNoUnderline()
    {
        PickerHandler.Mapper.AppendToMapping("DatePickerHandlerNoBorderNoUnderline", (handler, _) =>
        {
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
        });
    }
}
