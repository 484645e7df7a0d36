/*
 * Holds the theme colours for controls. The enum names the slots of a palette the app supplies,
 * and AppColors exposes named colours that are either fixed tones or reads of those slots. Init
 * replaces the whole palette, and each slot property looks it up again on every get. A colour read
 * before Init, or for a slot the dictionary lacks, comes out transparent.
 */
namespace EvriLia.Maui.Resources.Theming;

// Theme colours: the app's palette slots (set by Init at start) and fixed neutral tones.
public enum TmColors
{
    Primary, PrimaryDarken10, PrimaryLighten50, PrimaryLighten80, PrimaryLighten95,
    Secondary, SecondaryLighten50, SecondaryLighten80, SecondaryDark,
    TextDefault, Accent, Positive, YellowMain, ErrorRed, RacingBlue, FactoryOrange, TextDark,
    BackgroundPage, BackgroundHint, BackgroundCard, BackgroundCardDark
}

public static class AppColors
{
    /// <summary>
    /// Starts empty. Init stores the caller's own dictionary, so later changes the caller makes to
    /// it show through here.
    /// </summary>
    private static Dictionary<TmColors, Color> palette = new();

    public static void Init(Dictionary<TmColors, Color> colors) => palette = colors;

    private static Color Slot(TmColors slot) => palette.TryGetValue(slot, out var color) ? color : Colors.Transparent;

    public static Color WhiteColor => Colors.White;
    public static Color BlackColor => Colors.Black;
    public static Color TransparentColor => Colors.Transparent;
    public static Color Gray000Color => Color.FromArgb("#FFFFFF");
    public static Color Gray100Color => Color.FromArgb("#F5F5F5");
    public static Color Gray200Color => Color.FromArgb("#EEEEEE");
    public static Color Gray300Color => Color.FromArgb("#E0E0E0");
    public static Color Gray400Color => Color.FromArgb("#BDBDBD");
    public static Color Gray500Color => Color.FromArgb("#9E9E9E");
    public static Color Gray700Color => Color.FromArgb("#616161");
    /// <summary>
    /// Several names share one slot. Gray900 and DefaultText read TextDefault, Primary500 and
    /// Primary800 read Primary, Red500 and SignalRed read ErrorRed, and PageBackground and
    /// StatusbarBackground read BackgroundPage.
    /// </summary>
    public static Color Gray900Color => Slot(TmColors.TextDefault);
    public static Color DefaultTextColor => Slot(TmColors.TextDefault);
    public static Color Primary100Color => Slot(TmColors.PrimaryLighten80);
    public static Color Primary200Color => Slot(TmColors.PrimaryLighten50);
    public static Color Primary400Color => Slot(TmColors.PrimaryDarken10);
    public static Color Primary500Color => Slot(TmColors.Primary);
    public static Color Primary800Color => Slot(TmColors.Primary);
    public static Color PrimaryAccentColor => Slot(TmColors.Accent);
    public static Color Beige200Color => Slot(TmColors.SecondaryLighten80);
    public static Color Beige300Color => Slot(TmColors.SecondaryLighten50);
    public static Color Beige400Color => Slot(TmColors.Secondary);
    public static Color Gold500Color => Slot(TmColors.YellowMain);
    public static Color Red500Color => Slot(TmColors.ErrorRed);
    public static Color SignalRedColor => Slot(TmColors.ErrorRed);
    public static Color SignalGreenColor => Slot(TmColors.Positive);
    public static Color SignalOrangeColor => Slot(TmColors.FactoryOrange);
    public static Color PageBackgroundColor => Slot(TmColors.BackgroundPage);
    public static Color StatusbarBackgroundColor => Slot(TmColors.BackgroundPage);
}
