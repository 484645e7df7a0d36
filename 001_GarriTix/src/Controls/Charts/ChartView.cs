// Base of the Brivano chart views: a canvas that paints its Chart.
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace GarriTix.Controls.Charts;

public class ChartView : SKCanvasView
{
    private BrivanoLineChart chart;

    public BrivanoLineChart Chart
    {
        get => chart;
        set
        {
            chart = value;
            InvalidateSurface();
        }
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);
        Chart?.Draw(e.Surface.Canvas, e.Info.Width, e.Info.Height);
    }
}
