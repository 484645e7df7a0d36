/*
 * Maps icon names to single characters in the Unicode Private Use Area. These characters only show
 * as icons when the text is rendered with the matching icon font, and the glyph at each code point
 * comes from the font file, not from this class. Renaming a constant therefore changes nothing on
 * screen, while changing its value shows a different glyph.
 */
namespace GarriTix.Resources.Theming;

public static class AppIconFont
{
    /// <summary>
    /// Hamburger and Info hold the first two code points; after them, the names follow roughly
    /// alphabetical order.
    /// </summary>
    public const string Hamburger = "\uea01";
    public const string Info = "\uea02";
    public const string Add_circle_outline = "\uea03";
    public const string Add_photo = "\uea04";
    public const string Add_user = "\uea05";
    public const string AngleDown = "\uea06";
    public const string AngleLeft = "\uea07";
    public const string AngleRight = "\uea08";
    public const string AngleUp = "\uea09";
    public const string ArrowLeft = "\uea0a";
    public const string ArrowRight = "\uea0b";
    public const string Article_library = "\uea0c";
    public const string Avatar = "\uea0d";
    public const string Avatar_users = "\uea0e";
    public const string Bajsskolan = "\uea0f";
    public const string Bell = "\uea10";
    public const string Block = "\uea11";
    public const string Calendar = "\uea12";
    public const string Cart = "\uea13";
    public const string Chat = "\uea14";
    public const string Check = "\uea15";
    public const string CheckCircle = "\uea16";
    public const string Checklist = "\uea17";
    public const string Child = "\uea18";
    public const string Circle = "\uea19";
    public const string Circle_dotted = "\uea1a";
    public const string Close = "\uea1b";
    public const string Clublogo = "\uea1c";
    public const string Code = "\uea1d";
    public const string Copylink = "\uea1e";
    public const string Diaper_code_event = "\uea1f";
    public const string Empty_plate = "\uea20";
    public const string Envelope = "\uea21";
    public const string External_link = "\uea22";
    public const string Family = "\uea23";
    public const string Feed = "\uea24";
    public const string Forum = "\uea25";
    public const string Friends = "\uea26";
    public const string Fthumbs_down = "\uea27";
    public const string Fthumbs_up = "\uea28";
    public const string Heart = "\uea29";
    public const string Heart_fill = "\uea2a";
    public const string Hudskolan = "\uea2b";
    public const string Invite = "\uea2c";
    public const string Magnifier = "\uea2d";
    public const string MagnifierPlus = "\uea2e";
    public const string Manage_account = "\uea2f";
    public const string Minimize = "\uea30";
    public const string More_vert = "\uea31";
    public const string Offer = "\uea32";
    public const string Open_ai = "\uea33";
    public const string Overview = "\uea34";
    public const string Password = "\uea35";
    public const string Photo_library = "\uea36";
    public const string Photo_template = "\uea37";
    public const string Photobook = "\uea38";
    public const string Plus = "\uea39";
    public const string Podcast = "\uea3a";
    public const string Point_transfer = "\uea3b";
    public const string Pointhistory_campaign = "\uea3c";
    public const string Pointhistory_gamification = "\uea3d";
    public const string Pointshop = "\uea3e";
    public const string Pointshop_return = "\uea3f";
    public const string Poop = "\uea40";
    public const string Pregnant = "\uea41";
    public const string Preview = "\uea42";
    public const string Radio_button_checked = "\uea43";
    public const string Radio_button_unchecked = "\uea44";
    public const string Remove_circle_outline = "\uea45";
    public const string Ruler = "\uea46";
    public const string Scale = "\uea47";
    public const string Secrecy = "\uea48";
    public const string Send = "\uea49";
    public const string Share = "\uea4a";
    public const string Stars = "\uea4b";
    public const string Tag = "\uea4c";
    public const string Template_select = "\uea4d";
    public const string Textsms = "\uea4e";
    public const string Three_dots = "\uea4f";
    public const string Timer = "\uea50";
    public const string Validation_error = "\uea51";
    public const string Validation_ok = "\uea52";
    public const string Warning = "\uea53";
}
