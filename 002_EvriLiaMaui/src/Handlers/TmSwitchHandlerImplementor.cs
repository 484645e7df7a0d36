/*
 * Adds an action keyed SwitchHandlerThumbTintColor to the mapper shared by every switch handler,
 * and it runs as each switch is mapped.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public class TmSwitchHandlerImplementor
{
    public static void SetThumbTintColor()
    {
        SwitchHandler.Mapper.AppendToMapping(
            "SwitchHandlerThumbTintColor",
            (handler, _) =>
            {
            });
    }
}
