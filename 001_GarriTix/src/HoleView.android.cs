/*
 * Fills the view with a semi-transparent overlay that has a clear, rounded square window in the
 * centre, outlined in light grey. The overlay is drawn once into a cached bitmap the size of the
 * view and copied onto the canvas on each draw. Changing the colour, opacity or visibility, or any
 * layout pass, recycles that bitmap so that OnDraw builds a new one at the current size.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;
using RectF = Android.Graphics.RectF;
using View = Android.Views.View;

namespace GarriTix;

public class HoleView : View
{
    private bool showOverlay;
    private Color overlayColor = Color.Black;
    private float overlayOpacity = 0.6f;
    private Bitmap windowFrame;

    public HoleView(Context context, bool showOverlay = true) : base(context)
    {
        ShowOverlay = showOverlay;
        SetWillNotDraw(false);
    }

    public HoleView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
    {
        ShowOverlay = true;
        SetWillNotDraw(false);
    }

    public HoleView(Context context, IAttributeSet attributeSet, int defStyleAttr) : base(context, attributeSet, defStyleAttr)
    {
        ShowOverlay = true;
        SetWillNotDraw(false);
    }

    public bool ShowOverlay
    {
        get => showOverlay;
        set
        {
            var previous = showOverlay;
            showOverlay = value;
            // Redraw runs only when the old value was false, and Redraw itself acts only while the
            // new value is true, so only a change from false to true rebuilds the overlay and
            // invalidates the view.
            if (!previous)
                Redraw();
        }
    }

    public float Opacity
    {
        get => overlayOpacity;
        set
        {
            overlayOpacity = value;
            Redraw();
        }
    }

    public Color OverlayBackgroundColor
    {
        get => overlayColor;
        set
        {
            overlayColor = value;
            Redraw();
        }
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        if (ShowOverlay)
        {
            if (windowFrame == null)
                CreateWindowFrame();
            canvas.DrawBitmap(windowFrame, 0, 0, null);
        }
    }

    private void Redraw()
    {
        if (ShowOverlay)
        {
            windowFrame?.Recycle();
            windowFrame = null;
            Invalidate();
        }
    }

    private void CreateWindowFrame()
    {
        float width = base.Width;
        float height = base.Height;
        windowFrame = Bitmap.CreateBitmap((int)width, (int)height, Bitmap.Config.Argb8888);
        Canvas c = new Canvas(windowFrame);

        var overlayPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = OverlayBackgroundColor,
            Alpha = (int)(255 * Opacity)
        };

        Paint p = new Paint(PaintFlags.AntiAlias)
        {
            Color = Color.LightGray,
        };
        p.SetStyle(Paint.Style.Stroke);
        p.StrokeWidth = 5;

        RectF outerRect = new RectF(0, 0, width, height);
        c.DrawRect(outerRect, overlayPaint);

        // From here on, the same paint erases pixels instead of painting them. The clear has to
        // come before the grey outline, or the outline would be erased too.
        overlayPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));

        float cornerRadius = 10;
        // This is half the side of the square hole, which spans 45% of the shorter side. A 1080 by
        // 1920 view gives 243, so the hole runs from 297 to 783 across and from 717 to 1203 down.
        float holeSize = Math.Min(width, height) * 0.45f * 0.5f;

        RectF innerRect = new RectF(width / 2 - holeSize, height / 2 - holeSize,
                                     width / 2 + holeSize, height / 2 + holeSize);

        c.DrawRoundRect(innerRect, cornerRadius, cornerRadius, overlayPaint);
        c.DrawRoundRect(innerRect, cornerRadius, cornerRadius, p);

    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        base.OnLayout(changed, l, t, r, b);
        windowFrame?.Recycle();
        windowFrame = null;
    }
}
