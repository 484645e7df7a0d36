/*
 * Draws only the vertical axis of a line chart, numeric tick labels and a rotated unit title,
 * without calling the base drawing. DrawContent records the canvas size and asks the inherited
 * layout helpers for footer height, plot size and points. It then sets YOrigen to the plot's
 * bottom edge and draws the labels and the title. With points, labels count from 0 up past
 * MaxValue by ExtraYValueSpace(); with none, a fixed 0–18 scale is drawn. Each label gets its own
 * translated canvas state, restored after it is drawn.
 */
using System;
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using GarriTix.Resources.Translations;

namespace GarriTix.Controls.Charts;

/// <summary>
/// Equal to BrivanoLineChart but used only for Y points
/// </summary>
public class BrivanoChartYAxis : BrivanoLineChart
{

    public override void DrawContent(SkiaSharp.SKCanvas canvas, int width, int height)
    {

        CanvasWidth = width;
        CanvasHeight = height;


        // Footer height is computed first because both the plot size and the title placement take
        // it as input.
        var footerHeight = CalculateFooterHeight();

        // Considering a top space
        var plotSize = CalculatePlotSize(width, height, footerHeight);

        

        // Get the points of the plot
        var points = CalculatePoints(plotSize);

        // Bottom edge of the plot in canvas coordinates: with TopSpace 20 and a plot height of
        // 300, YOrigen is 320.
        YOrigen = plotSize.Height + TopSpace;

        // Draw the Y Labels
        DrawYLabels(canvas, points, plotSize);

        // Draw the Y Title
        DrawYTitle(canvas, width, height, footerHeight);

    }


    private void DrawYLabels(SKCanvas canvas, SKPoint[] points, SKSize plotSize)
    {

        // With no points the axis falls back to the fixed 0–18 scale in the else branch; otherwise
        // the scale follows MaxValue.
        if (points.Length > 0)
        {
            var marginTop = TopSpace;
            var extraYSpace = ExtraYValueSpace();
            // Labels run from 0 through MaxValue plus the extra headroom, so the top label can sit
            // above the highest value.
            var valueLength = MaxValue + extraYSpace;
            var valueRange = MaxValue;

            for (int i = 0; i <= valueLength; i++)
            {
                // Maps value i to a y coordinate measured from the top: i equal to MaxValue lands
                // on TopSpace, and smaller values move down in proportion to ValueRange.
                var y = marginTop + (valueRange - i) / ValueRange * plotSize.Height;

                // Restores the canvas at the end of each iteration so the Translate below does not
                // add up across labels.
                using var _ = new SKAutoCanvasRestore(canvas);

                var labelFont = BariolFace.ToFont(this.LabelTextSize);
                using var labelPaint = new SKPaint();

                labelPaint.IsAntialias = true;
                labelPaint.Color = AxisColor;
                labelPaint.IsStroke = false;
                
                var value = i.ToString();

                canvas.Translate(FixedXOrigin + this.Margin *1.1f, y);

                var yValues = YValueSpace();

                // Every row is iterated but text is drawn only on multiples of YValueSpace(); with
                // a step of 2, labels appear at 0, 2, 4 and so on.
                if (i % yValues == 0)
                {
                    var textWidth = labelFont.MeasureText("0");
                    var textBounds = labelFont.Metrics;
                    var textHeight = textBounds.XHeight;

                    // Shifted left by one and a half widths of a "0" and down by half the
                    // x-height, so the number sits left of the translated origin and vertically
                    // centred on y.
                    canvas.DrawText(value, -textWidth * 1.5f, textHeight / 2f, labelFont, labelPaint);

                }
            }

        }
        else
        {
            var marginTop = TopSpace;
            var valueLength = 18;
            var valueRange = 18 - (0f);

            for (int i = 0; i <= valueLength; i++)
            {
                // Float division over 18: i = 0 gives TopSpace plus the plot height, i = 9 the
                // middle and i = 18 TopSpace.
                var y = marginTop + (18 - i) / valueRange * plotSize.Height;

                using var _ = new SKAutoCanvasRestore(canvas);

                var labelFont = BariolFace.ToFont(this.LabelTextSize);
                using var labelPaint = new SKPaint();

                labelPaint.IsAntialias = true;
                labelPaint.Color = AxisColor;
                labelPaint.IsStroke = false;

                var value = i.ToString();

                canvas.Translate(FixedXOrigin + this.Margin *1.1f,  y);

                var yValues = YValueSpace();

                if (i % yValues == 0)
                {
                    var textWidth = labelFont.MeasureText("0");
                    var textBounds = labelFont.Metrics;
                    var textHeight = textBounds.XHeight;

                    canvas.DrawText(value, -textWidth * 1.5f, textHeight / 2f, labelFont, labelPaint);

                }

            }

        }

    }

    /// <summary>
    /// Draws the Y Title below Y Labels
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="width">Canvas Width</param>
    /// <param name="height">Canvas Height</param>
    /// <param name="footerHeight">Height of the Bottom labels</param>
    private void DrawYTitle(SKCanvas canvas, float width, float height, float footerHeight)

    {


        // Font size is 8 scaled by display density, so the title keeps the same apparent size
        // across screens.
        var font = BariolFace.ToFont((8f * (float)DeviceDisplay.MainDisplayInfo.Density));
        var paint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = LineColor,
            IsAntialias = true
        };
        
        var value = "";

        // The unit caption is a localized resource chosen by measurement kind, height or else
        // weight, and by UseMetric.
        if (ValueType == BrivanoEntryValueType.Height)
        {
            value = this.UseMetric ? AppResources.Height_Cm : AppResources.Height_In;
        }
        else
        {
            value = this.UseMetric ? AppResources.Weight_Kg : AppResources.Weight_lb;
        }
             

        var ywidth = font.MeasureText(value);

        canvas.Save();
        // Rotation pivots on the text's start point; after turning -90 degrees the text runs
        // upward, so starting ywidth/2 below mid-height centres it: height 600 and ywidth 40 span
        // y 320 up to 280.
        canvas.RotateDegrees(-90, (this.Margin* 0.8f), height / 2f + ywidth/2);
        canvas.DrawText(value, (this.Margin* 0.8f), (height / 2f + ywidth/2), font, paint);

        // Undoes the rotation so later drawing on this canvas is unaffected.
        canvas.Restore();
    }

}
