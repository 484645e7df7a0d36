// Stand-in for SkiaSharp.Views.Maui.Controls (not served here): SKCanvasView paints into an SKSurface of its size.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

    public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }
    public SKSize CanvasSize { get; private set; }

    public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
    public event EventHandler<SKTouchEventArgs> Touch;

    // No layout pass runs without a screen, so the requested size stands in for an unset one. The surface
    // is in pixels, the view's size times the display density, as the platform's view makes it.
    public void InvalidateSurface()
    {
        var density = DeviceDisplay.Current.MainDisplayInfo.Density;
        var width = (int)((Width > 0 ? Width : WidthRequest) * density);
        var height = (int)((Height > 0 ? Height : HeightRequest) * density);
        if (width <= 0 || height <= 0)
            return;
        var info = new SKImageInfo(width, height);
        using var surface = SKSurface.Create(info);
        CanvasSize = new SKSize(width, height);
        OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
    }

    protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        InvalidateSurface();
    }
}
