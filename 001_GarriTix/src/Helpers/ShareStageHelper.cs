/*
 * Draws a stage share picture onto a SkiaSharp canvas. For a pregnancy it draws a tilted white
 * card holding the photo, week and progress text, and a progress bar. For any other stage it draws
 * the full photo with name and age captions. Positions are fractions of the target width and
 * height, and text sizes are scaled by target height over view height.
 */
using GarriTix.Models.Local;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Helpers;

public class ShareStageHelper
{
    /// <summary>
    /// Builds a new font and paint on every call, so callers can change size, typeface or colour on
    /// the returned pair without affecting other text; the size is 30 × scale.
    /// </summary>
    private Tuple<SKFont, SKPaint> FontAndPaintMainTextPaint(float scale)
    {
        var newSKFont = (SkiaSharpHelper.BabyPlanetRegular.ToFont(30 * scale));

        var newSkPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = AppColors.WhiteColor.ToSKColor(),
            IsAntialias = true
        };

        return new Tuple<SKFont, SKPaint>(newSKFont, newSkPaint);
    }

    /// <summary>
    /// Same pattern at 24 × scale in Primary400; the pregnancy branch then overrides the colour,
    /// typeface and size on the returned pair.
    /// </summary>
    private Tuple<SKFont, SKPaint> FontAndPaintSmallTextPaint(float scale)
    {
        var newSKFont = SkiaSharpHelper.BabyPlanetRegular.ToFont(24 * scale);

        var newSkPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = AppColors.Primary400Color.ToSKColor(),
            IsAntialias = true
        };

        return new Tuple<SKFont, SKPaint>(newSKFont, newSkPaint);
    }

    /// <summary>
    /// Nothing is drawn when bitmap is null, in either branch; any type other than Pregnancy takes
    /// the captioned-photo branch.
    /// </summary>
    public void PaintPregnancyStage(SKCanvas canvas, float viewWidth, float viewHeight, float width, float height, StageShareTypeHolder stageShareTypeHolder, SKBitmap? bitmap)
    {
        bool isPregnancyStage = stageShareTypeHolder.Type == StageType.Pregnancy;

        // A 400-high view exported at height 1200 gives scale 3, so 30-point title text is drawn
        // at 90.
        var scale = height / viewHeight;

        if (isPregnancyStage)
        {
            if (bitmap != null)
            {
                canvas.Restore(); // Restore back to initial state
                canvas.Clear(); // push here to ensure init state is clear
                // Rotates everything drawn after this by two degrees around the canvas centre, so
                // the card, photo, text and bar all share the tilt.
                canvas.RotateDegrees(-2, width / 2, height / 2);

                var backgroundPaint = new SKPaint
                {
                    Color = AppColors.WhiteColor.ToSKColor(),
                    IsAntialias = true
                };

                var backgroundRect = new SKRect(width * 0.05f, height * 0.05f, width * 0.95f, height * 0.95f);

                canvas.DrawRoundRect(new SKRoundRect(backgroundRect, 10, 10), backgroundPaint);

                var paint = new SKPaint();

                paint.IsAntialias = true;
                canvas.DrawBitmap(bitmap, new SKRect(width * 0.09f, height * 0.09f, width * 0.91f, width * 0.91f), paint);

                var smallTextSKPaint = FontAndPaintSmallTextPaint(scale);

                smallTextSKPaint.Item2.Color = AppColors.Primary500Color.ToSKColor();
                smallTextSKPaint.Item1.Typeface = SkiaSharpHelper.OutfitSemiBold;

                // Measures the weeks text at the 26 × scale size it is drawn at later. Because
                // that text is centred at half width, center marks its right end. With width 1000
                // and a measured width of 200, center is 600, where the week-day text starts.
                var day = new SKPoint(width * 0.12f, height * 0.92f);

                day.X = width * 0.5f;
                day.Y = height * 0.84f;
                smallTextSKPaint.Item1.Size = 26 * scale;
                float daysWidth = smallTextSKPaint.Item1.MeasureText(stageShareTypeHolder.WeeksPastText);
                float center = day.X + (daysWidth / 2);

                smallTextSKPaint.Item1.Size = 12 * scale;

                // Percent passed is left-aligned at 12% of the width and days left is
                // right-aligned at 88%, both at 92% of the height.
                var time = new SKPoint(width * 0.12f, height * 0.92f);

                canvas.DrawText(stageShareTypeHolder.PercentHasPassed.ToString() + "% " + Resources.Translations.AppResources.Has_Passed, time, SKTextAlign.Left, smallTextSKPaint.Item1, smallTextSKPaint.Item2);

                time.X = width * 0.88f;

                canvas.DrawText(stageShareTypeHolder.DaysRemaining.ToString() + " " + Resources.Translations.AppResources.Days_Left, time, SKTextAlign.Right, smallTextSKPaint.Item1, smallTextSKPaint.Item2);

                time.X = center;
                time.Y = height * 0.81f;
                smallTextSKPaint.Item1.Typeface = SkiaSharpHelper.BabyPlanetRegular;

                canvas.DrawText(stageShareTypeHolder.WeekDayText, time, SKTextAlign.Left, smallTextSKPaint.Item1, smallTextSKPaint.Item2);
                day.X = width * 0.5f;
                day.Y = height * 0.84f;
                smallTextSKPaint.Item1.Size = 26 * scale;

                canvas.DrawText(stageShareTypeHolder.WeeksPastText, day, SKTextAlign.Center, smallTextSKPaint.Item1, smallTextSKPaint.Item2);

                var pregnancyGraphicRect = new SKRect(width * 0.12f, height * 0.86f, width * 0.88f, height * 0.88f);

                backgroundPaint.Color = AppColors.Primary200Color.ToSKColor();

                canvas.DrawRoundRect(new SKRoundRect(pregnancyGraphicRect, 100, 100), backgroundPaint);
                // With width 1000 the track runs from 120 to 880, 760 wide. At 25 percent the fill
                // floors to 190, so the filled bar ends at 310.
                var left = (int)Math.Floor(pregnancyGraphicRect.Width * stageShareTypeHolder.PercentHasPassed / 100);

                pregnancyGraphicRect.Right = pregnancyGraphicRect.Left + left;
                backgroundPaint.Color = AppColors.Primary500Color.ToSKColor();

                canvas.DrawRoundRect(new SKRoundRect(pregnancyGraphicRect, 100, 100), backgroundPaint);

                canvas.Restore();
            }
        }
        else
        {
            if (bitmap != null)
            {
                // The photo is stretched over the whole canvas, then the name and age are centred
                // at 87% and 96% of the height.
                canvas.DrawBitmap(bitmap, SKRect.Create(0, 0, width, height));

                var titleDraw = new SKPoint(width / 2, height * 0.87f);
                var subtitleDraw = new SKPoint(width / 2, height * 0.96f);

                var titleText = stageShareTypeHolder.ChildName;
                var subtitleText = stageShareTypeHolder.ChildAge;
                var titlePaint = FontAndPaintMainTextPaint(scale);
                canvas.DrawText(titleText, titleDraw, SKTextAlign.Center, titlePaint.Item1, titlePaint.Item2);

                var subtitlePaint = FontAndPaintSmallTextPaint(scale);
                canvas.DrawText(subtitleText, subtitleDraw, SKTextAlign.Center, subtitlePaint.Item1, subtitlePaint.Item2);

                canvas.Restore(); // Restore back to initial state

            }
        }
    }
    private class ChartData
    {
        public ChartData(float value, SKColor color)
        {
            Value = value;
            Color = color;
        }
        public float Value { get; private set; }

        public SKColor Color { get; private set; }
    }
}
