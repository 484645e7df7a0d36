// Stand-in for SkiaSharp.Views.Maui (not served here): paint/touch event args and the colour extension.
namespace SkiaSharp.Views.Maui;

public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
{
    public SKSurface Surface { get; } = surface;
    public SKImageInfo Info { get; } = info;
}

public enum SKTouchAction { Entered, Pressed, Moved, Released, Cancelled, Exited, WheelChanged }

/// <summary>
/// Only the action and location are carried here; SkiaSharp's args also give an Id, a DeviceType
/// and InContact.
/// </summary>
public class SKTouchEventArgs(SKTouchAction type, SKPoint location) : EventArgs
{
    public SKTouchAction ActionType { get; } = type;
    public SKPoint Location { get; } = location;
    public bool Handled { get; set; }
}

public static class Extensions
{
    public static SKColor ToSKColor(this Microsoft.Maui.Graphics.Color color) =>
        new((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
}
