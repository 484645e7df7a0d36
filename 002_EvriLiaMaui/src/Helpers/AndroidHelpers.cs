/*
 * Hides the soft keyboard for the view that has focus in the current Android activity, and does
 * nothing when there is no activity or no focused view.
 */
using Android.Content;
using Microsoft.Maui.Platform;

namespace EvriLia.Maui.Helpers;

public static class AndroidHelpers
{
    public static void HideKeyboard()
    {
        if (Platform.CurrentActivity?.CurrentFocus is not null)
            Platform.CurrentActivity.HideKeyboard(Platform.CurrentActivity.CurrentFocus);
    }
}
