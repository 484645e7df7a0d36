/*
 * Draws a horizontal step-progress bar: a full-width rounded track in ProgressBkgColor with a
 * rounded fill in ProgressColor drawn over it from the left edge. A change to any of the four
 * bindable properties invalidates the surface, which triggers OnPaintSurface. OnPaintSurface
 * stores the canvas and image info for that frame, then calls DrawBase, which reads the current
 * property values and draws both shapes.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using Microsoft.Maui.Graphics;

namespace EvriLia.Maui.SkiaControls;

public class TmProgressLine :
    SKCanvasView
{

    #region Private members
    /// <summary>
    /// Assigned only in OnPaintSurface and valid only for that paint pass; DrawBase relies on both
    /// being set before it runs.
    /// </summary>
    SKCanvas? canvas;
    SKImageInfo? info;

    #endregion

    #region Bindable Properties

    /// <summary>
    /// All four properties share OnBindablePropertyChanged, so changing either color or either step
    /// count causes a redraw.
    /// </summary>
    public static readonly BindableProperty ProgressBkgColorProperty =
        BindableProperty.Create(
            nameof(ProgressBkgColor),
            typeof(Microsoft.Maui.Graphics.Color),
            typeof(TmProgressLine),
            AppColors.Gray400Color,
            BindingMode.TwoWay,
            propertyChanged: OnBindablePropertyChanged
        );

    public static readonly BindableProperty ProgressColorProperty =
        BindableProperty.Create(
            nameof(ProgressColor),
            typeof(Microsoft.Maui.Graphics.Color),
            typeof(TmProgressLine),
            AppColors.Primary500Color,
            BindingMode.TwoWay,
            propertyChanged: OnBindablePropertyChanged
        );

    public static readonly BindableProperty CurrentStepProperty =
        BindableProperty.Create(
            nameof(CurrentStep),
            typeof(int),
            typeof(TmProgressLine),
            1,
            BindingMode.TwoWay,
            propertyChanged: OnBindablePropertyChanged
        );

    public static readonly BindableProperty TotalStepsProperty =
        BindableProperty.Create(
            nameof(TotalSteps),
            typeof(int),
            typeof(TmProgressLine),
            1,
            BindingMode.TwoWay,
            propertyChanged: OnBindablePropertyChanged
        );





    private static void OnBindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmProgressLine)bindable).InvalidateSurface();
    }

    #endregion

    #region Properties

    /// <summary>
    /// The CLR setter is init-only, so code can assign it only while initializing the object;
    /// bindings and SetValue still change it through ProgressBkgColorProperty.
    /// </summary>
    public Microsoft.Maui.Graphics.Color ProgressBkgColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(ProgressBkgColorProperty);
        init => SetValue(ProgressBkgColorProperty, value);
    }

    public Microsoft.Maui.Graphics.Color ProgressColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(ProgressColorProperty);
        init => SetValue(ProgressColorProperty, value);
    }

    public int CurrentStep
    {
        get => (int)GetValue(CurrentStepProperty);
        set => SetValue(CurrentStepProperty, value);
    }

    public int TotalSteps
    {
        get => (int)GetValue(TotalStepsProperty);
        set => SetValue(TotalStepsProperty, value);
    }

    #endregion


    #region Lifecycle

    public TmProgressLine()
    {
        EnableTouchEvents = true;
        Touch += OnTouch;
    }
    #endregion

    #region Eventhandlers

    void OnTouch(object? sender, SKTouchEventArgs e)
    {

    }
    #endregion

    #region Paint

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);


        canvas = e.Surface.Canvas;
        // Clear() with no color resets every pixel to transparent, so the rounded corners show
        // nothing left over from the previous frame.
        canvas.Clear();

        info = e.Info;

        DrawBase();
    }

    private void DrawBase()
    {
        if (canvas == null)
            return;

        var paintProgressBkg = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            StrokeWidth = 0.5f,
            Color = ProgressBkgColor.ToSKColor(),
            IsAntialias = true
        };

        var paintProgress = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            StrokeWidth = 0.5f,
            Color = ProgressColor.ToSKColor(),
            IsAntialias = true
        };


        // Width and TotalSteps are both int, so this is integer division: a 301 px surface with 4
        // steps gives 75. A TotalSteps of 0 gives a step width of 0 instead of dividing by zero,
        // so the fill has no width.
        var stepWidth = TotalSteps == 0 ? 0 : info.Value.Width / TotalSteps;

        // The track is drawn first so the fill paints over it; a corner radius of half the height
        // fully rounds both ends.
        canvas.DrawRoundRect(new SKRect(0, 0, info.Value.Width, info.Value.Height), info.Value.Height / 2f, info.Value.Height / 2f, paintProgressBkg);
        // The fill spans CurrentStep + 1 step widths: on a 300 px, 4-step bar, CurrentStep 1 fills
        // to x = 150, half the track.
        canvas.DrawRoundRect(new SKRect(0, 0, stepWidth * (CurrentStep + 1), info.Value.Height), info.Value.Height / 2f, info.Value.Height / 2f, paintProgress);
    }
    #endregion
}
