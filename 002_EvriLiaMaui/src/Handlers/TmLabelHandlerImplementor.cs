/*
 * Copies a MAUI Label's MaxLines to the native Android text view, but only when that view
 * ellipsizes at the end and the control really is a Label.
 */
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using EvriLia.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Handlers;

public static class TmLabelHandlerImplementor
{
    private static void UpdateMaxLines(LabelHandler handler, ILabel label)
    {
        var nativeLabel = handler.PlatformView;
        var labelControl = label as Label;
        if (labelControl != null && nativeLabel.Ellipsize == Android.Text.TextUtils.TruncateAt.End)
        {
            // -1 counts as no limit, so the native line count is left alone. MaxLines 3 leads to
            // SetMaxLines(3).
            if (labelControl.MaxLines != -1)
            {
                nativeLabel.SetMaxLines(labelControl.MaxLines);
            }
        }
    }
}
