/*
 * Adds a thin gray line along the top edge of the Android Shell bottom navigation bar. The Shell
 * renderer supplies its own appearance tracker for each ShellItem. That tracker lets the base
 * class apply the Shell's appearance first, then swaps the bar's background for a drawable with a
 * one-pixel stroked band at the top.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using EvriLia.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Platform;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform.Compatibility;
using Microsoft.Maui.Graphics;
using Android.Graphics;
using Android.Graphics.Drawables;
using Color = Microsoft.Maui.Graphics.Color;
using Paint = Android.Graphics.Paint;

namespace EvriLia.Maui.Handlers;

public class TmCustomShellHandler : ShellRenderer
{
    protected override
        IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
    {
        // The renderer passes itself in as the shell context, along with the item whose bar is
        // being styled.
        var tracker = new TmCustomShellBottomNavViewAppearanceTracker(this, shellItem);
        return tracker;
    }
}

public class
    TmCustomShellBottomNavViewAppearanceTracker : ShellBottomNavViewAppearanceTracker
{
    private readonly IShellContext shellContext;

    public TmCustomShellBottomNavViewAppearanceTracker(IShellContext shellContext, ShellItem shellItem) : base(
        shellContext, shellItem)
    {
        this.shellContext = shellContext;
    }

    public override void SetAppearance(
        BottomNavigationView bottomView,
        IShellAppearanceElement appearance)
    {
        var shapeDrawable = new ShapeDrawable();
        shapeDrawable.Alpha = 255;
        var shapeDrawable1 = shapeDrawable;

        if (shapeDrawable1.Paint != null)
        {
            // A ShapeDrawable with no shape draws a rectangle over its bounds, and the stroke
            // style turns that rectangle into a gray outline.
            shapeDrawable1.Paint.Color = Colors.Gray.ToAndroid();
            shapeDrawable1.Paint.SetStyle(Paint.Style.Stroke);
        }

        var layerDrawable = new LayerDrawable(
            new Drawable[]
            {
                shapeDrawable1
            });
        // Insetting the layer's bottom by the bar height minus one leaves a one-pixel band at the
        // top. For a bar 150 px tall, the bottom inset is 149.
        layerDrawable.SetLayerInset(0, 0, 0, 0, int.Parse((bottomView.Height - 1).ToString()));

        base.SetAppearance(bottomView, appearance);
        // This runs after the base call, so the band replaces any background the base set, and the
        // rest of the bar has no fill.
        bottomView.SetBackground(layerDrawable);
    }


    protected override void SetBackgroundColor(BottomNavigationView bottomView, Color color)
    {
        base.SetBackgroundColor(bottomView, color);
    }
}
