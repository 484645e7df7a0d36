/*
 * Maps icon names to one-character glyph strings for an icon font, held as plain public constants.
 */
namespace EvriLia.Maui.Resources.Theming;

/// <summary>
/// These are const fields, so other assemblies that use them keep the value they were built with
/// until they are rebuilt. Changing a code here therefore also means rebuilding those assemblies.
/// </summary>
public static class TmIconFont {
    public const string Error = "\uEA02";
    public const string Success = "\uEA03";
    public const string Eye = "\uEA04";
    public const string Eye_hidden = "\uEA05";
    public const string Bell = "\uEA06";
    /// <summary>
    /// The codes are not contiguous, because no constant exists between Bell and Angle_down.
    /// </summary>
    public const string Angle_down = "\uEA08";
    public const string Calendar = "\uEA09";
    /// <summary>
    /// Layout icons come in selected and unselected pairs for square, portrait and landscape.
    /// </summary>
    public const string Layout_square_unselected = "\uEA0A";
    public const string Layout_portrait_unselected = "\uEA0B";
    public const string Layout_landscape_unselected = "\uEA0C";
    public const string Layout_portrait_selected = "\uEA0D";
    public const string Layout_square_selected = "\uEA0E";
    public const string Layout_landscape_selected = "\uEA0F";
    public const string Rotate_image = "\uEA10";
    public const string Camera_plus = "\uEA11";
    public const string Avatar_user = "\uEA12";
    public const string Mic_on = "\uEA13";
    public const string Mic_off = "\uEA14";
    public const string Filter = "\uEA15";
    public const string Angle_right = "\uEA16";
    public const string Info = "\uEA17";
    public const string Angle_left = "\uEA18";
    public const string Arrow_right = "\uEA19";
    public const string Return = "\uEA1A";
    public const string Arrow_left = "\uEA1B";
    public const string Plus = "\uEA1C";
    public const string Close = "\uEA1D";
    public const string External_link = "\uEA1E";
}
