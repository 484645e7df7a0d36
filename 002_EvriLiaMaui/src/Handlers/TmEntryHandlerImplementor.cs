using Android.Content.Res;
using Android.Graphics;
using Android.Text.Method;
using Android.Text;
using Google.Android.Material.TextField;
using EvriLia.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Color = Android.Graphics.Color;
using InputType = Android.Text.InputTypes;
using Color2 = Microsoft.Maui.Graphics.Colors;

namespace EvriLia.Maui.Handlers;

public static class TmEntryHandlerImplementor
{
    public static void NoBorderNoUnderline()
    {
        EntryHandler.Mapper.AppendToMapping("EntryHandlerNoBorderNoUnderline", (handler, _) =>
        {
            // Removing the background drops the underline drawable. The transparent colour and
            // tint then cover any drawable the platform puts back.
            handler.PlatformView.Background = null;
            handler.PlatformView.SetBackgroundColor(Color.Transparent);
            handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Color2.Transparent.ToAndroid());
        });
    }

    /// <summary>
    /// Fixes the behaviour of numeric keypad input when it contains digits and a latter in android. When using numeric input android will by default allow a
    /// maximum of 4 characters. This fix sets the key listenner to NumericKeyListener in the entry platform view which removes the IME_FLAG_NO_ENTER_ACTION
    /// flag. Note the flag must be applied before the EntryHandler mapper is mapped so be sure to call it before the application has loaded.
    /// </summary>
    public static void NumericAndroidFix()
    {
        EntryHandler.Mapper.AppendToMapping("EntryNumericAndroidFix", (handler, view) =>
        {
            // Only entries using the numeric keyboard get the listener; every other entry keeps
            // the platform default.
            if (view is Entry entry)
            {
                if (entry.Keyboard == Microsoft.Maui.Keyboard.Numeric)
                {
                    // InputType is read when this mapping runs, after the built-in mappings, so it
                    // already reflects the keyboard setting. This key is not re-run when only
                    // Keyboard changes later.
                    handler.PlatformView.KeyListener = new NumericKeyListener(handler.PlatformView.InputType);
                }
            }
        });
    }

    public static void AddDoneButtonToNumericKeyBoard(bool addToPhoneKeyboardAlso = true)
    {
        EntryHandler.Mapper.AppendToMapping("EntryHandlerAddDone", (handler, view) =>
        {
        });
    }
}
