/*
 * Lets the user slide a crop frame over a bitmap drawn on a SkiaSharp canvas. Changing the bitmap,
 * aspect ratio or preset selection recomputes CropRect in bitmap pixels and repaints. OnPaint and
 * OnTouch both use Scale, a fit-and-centre factor, to convert between bitmap and canvas pixels:
 * painting multiplies CropRect by it, and a drag divides the finger's canvas-pixel movement by it
 * before moving the frame. The frame's size never changes after ResetCrop; touch only moves it.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace EvriLia.Maui.Controls;

// Shows the picked bitmap with a crop frame of the given aspect ratio; dragging moves the frame. CropRect is in bitmap pixels.
public class TmPhotoCropperCanvasView : SKCanvasView
{
    /// <summary>
    /// ResetCrop returns early while PickedBitmap is null, so a ratio or preset set before the
    /// bitmap is applied when the bitmap arrives.
    /// </summary>
    public static readonly BindableProperty PickedBitmapProperty = BindableProperty.Create(nameof(PickedBitmap), typeof(SKBitmap), typeof(TmPhotoCropperCanvasView), null, propertyChanged: ResetCrop);
    public static readonly BindableProperty AspectRatioProperty = BindableProperty.Create(nameof(AspectRatio), typeof(float), typeof(TmPhotoCropperCanvasView), 1f, propertyChanged: ResetCrop);
    public static readonly BindableProperty RectSelectedProperty = BindableProperty.Create(nameof(RectSelected), typeof(SKRect), typeof(TmPhotoCropperCanvasView), SKRect.Empty, propertyChanged: ResetCrop);
    /// <summary>
    /// CropRect has no change callback, so a value written to it from outside is not repainted
    /// until the next reset, drag or repaint.
    /// </summary>
    public static readonly BindableProperty CropRectProperty = BindableProperty.Create(nameof(CropRect), typeof(SKRect), typeof(TmPhotoCropperCanvasView), SKRect.Empty, BindingMode.OneWayToSource);

    private SKPoint lastTouch;

    public TmPhotoCropperCanvasView()
    {
        EnableTouchEvents = true;
        PaintSurface += OnPaint;
        Touch += OnTouch;
    }

    public SKBitmap PickedBitmap { get => (SKBitmap)GetValue(PickedBitmapProperty); set => SetValue(PickedBitmapProperty, value); }
    public float AspectRatio { get => (float)GetValue(AspectRatioProperty); set => SetValue(AspectRatioProperty, value); }
    public SKRect RectSelected { get => (SKRect)GetValue(RectSelectedProperty); set => SetValue(RectSelectedProperty, value); }
    public SKRect CropRect { get => (SKRect)GetValue(CropRectProperty); set => SetValue(CropRectProperty, value); }

    // A preset selection wins; otherwise the largest centred frame of the aspect ratio.
    private static void ResetCrop(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (TmPhotoCropperCanvasView)bindable;
        var bitmap = view.PickedBitmap;
        if (bitmap == null)
            return;
        if (!view.RectSelected.IsEmpty)
        {
            view.CropRect = view.RectSelected;
        }
        else
        {
            float width = bitmap.Width, height = bitmap.Height;
            // A ratio of zero or less keeps the whole bitmap as the frame. Example: a 4000x3000
            // bitmap at ratio 1 has 1.33 > 1, so width becomes 3000 and the frame is 3000x3000 at
            // (500, 0); at ratio 2, 1.33 < 2, so height becomes 2000 and the frame sits at (0,
            // 500).
            if (view.AspectRatio > 0)
            {
                if (width / height > view.AspectRatio)
                    width = height * view.AspectRatio;
                else
                    height = width / view.AspectRatio;
            }
            view.CropRect = SKRect.Create((bitmap.Width - width) / 2, (bitmap.Height - height) / 2, width, height);
        }
        view.InvalidateSurface();
    }

    /// <summary>
    /// Takes the smaller ratio so the whole bitmap fits. Example: a 1000x500 canvas and a 4000x3000
    /// bitmap give min(0.25, 0.167) = 0.167, so the image is 667x500, offset about 167 pixels from
    /// the left.
    /// </summary>
    private float Scale(SKImageInfo info) => Math.Min((float)info.Width / PickedBitmap.Width, (float)info.Height / PickedBitmap.Height);

    private void OnPaint(object sender, SKPaintSurfaceEventArgs e)
    {
        var canvas = e.Surface.Canvas;
        canvas.Clear(BackgroundColor?.ToSKColor() ?? SKColors.Black);
        if (PickedBitmap == null)
            return;
        var scale = Scale(e.Info);
        var offset = new SKPoint((e.Info.Width - PickedBitmap.Width * scale) / 2, (e.Info.Height - PickedBitmap.Height * scale) / 2);
        var imageRect = SKRect.Create(offset.X, offset.Y, PickedBitmap.Width * scale, PickedBitmap.Height * scale);
        canvas.DrawBitmap(PickedBitmap, imageRect);
        var crop = SKRect.Create(offset.X + CropRect.Left * scale, offset.Y + CropRect.Top * scale, CropRect.Width * scale, CropRect.Height * scale);
        using var shade = new SKPaint { Color = new SKColor(0, 0, 0, 160) };
        canvas.Save();
        // A Difference clip excludes the frame, so the shade darkens only the bitmap outside it.
        // Restore removes the clip before the white outline is drawn.
        canvas.ClipRect(crop, SKClipOperation.Difference);
        canvas.DrawRect(imageRect, shade);
        canvas.Restore();
        using var frame = new SKPaint { Color = SKColors.White, Style = SKPaintStyle.Stroke, StrokeWidth = 2, IsAntialias = true };
        canvas.DrawRect(crop, frame);
    }

    private void OnTouch(object sender, SKTouchEventArgs e)
    {
        if (PickedBitmap == null || CanvasSize.Width <= 0)
            return;
        if (e.ActionType == SKTouchAction.Moved)
        {
            var scale = Scale(new SKImageInfo((int)CanvasSize.Width, (int)CanvasSize.Height));
            var crop = CropRect;
            // The clamp keeps the frame inside the bitmap. Example: with Left 500 and Right 3500
            // on a 4000-wide bitmap, dx stays between -500 and 500.
            var dx = Math.Clamp((e.Location.X - lastTouch.X) / scale, -crop.Left, PickedBitmap.Width - crop.Right);
            var dy = Math.Clamp((e.Location.Y - lastTouch.Y) / scale, -crop.Top, PickedBitmap.Height - crop.Bottom);
            crop.Offset(dx, dy);
            CropRect = crop;
            InvalidateSurface();
        }
        // Every event, including the press, updates lastTouch, so each Moved step applies only the
        // movement since the previous event. Marking the press handled lets SkiaSharp deliver the
        // later Moved events.
        lastTouch = e.Location;
        e.Handled = true;
    }
}
