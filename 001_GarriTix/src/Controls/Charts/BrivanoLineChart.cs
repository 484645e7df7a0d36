/*
 * Draws a growth chart of entries on a SkiaSharp canvas, with age in months along x and the entry
 * value along y. Draw paints the background and calls DrawContent. DrawContent records the canvas
 * size and works out footer and plot sizes. It turns entries into screen points, then draws Y
 * labels, dashed gridlines, the connecting line, points, month ticks, a left cover strip, titles
 * and finally the marker for TappedEntry. CalculatePoints stores each point in its entry's
 * ScreenPosition, and HandleTap and DrawPoint read those positions, so a tap matches the right
 * entry only after a draw with the current entries.
 */
using GarriTix.Helpers;
using GarriTix.Resources.Translations;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Controls.Charts
{
    public class BrivanoLineChart
    {
        public SKColor AxisColor { get; set; } = AppColors.Gray700Color.ToSKColor();
        public SKColor LineColor { get; set; } = AppColors.Gray700Color.ToSKColor();
        public SKColor CurrentLineColor { get; set; } = AppColors.Gray700Color.ToSKColor();
        public SKColor CurrentDateBackgroundColor { get; set; } = AppColors.TransparentColor.ToSKColor();
        /// <summary>
        /// Only a starting default; the constructor sets 15, so points have radius 7.5 and the tap
        /// marker radius 10.5.
        /// </summary>
        public float PointSize { get; set; } = 14;
        public byte PointAreaAlpha { get; set; } = 100;

        public float LineSize { get; set; } = 5;
        public byte LineAreaAlpha { get; set; } = 0x20;
        public bool UseMetric { get; set; } = true;
        public BrivanoEntryValueType ValueType { get; set; } = BrivanoEntryValueType.Height;

        public float Margin { get; set; } = 20;
        public float LabelTextSize { get; set; } = 16;
        public SKColor BackgroundColor { get; set; } = AppColors.PageBackgroundColor.ToSKColor();

        /// <summary>
        /// Order matters: the line joins entries in list order, and DrawPoints pairs points with
        /// entries by index.
        /// </summary>
        public List<BrivanoEntry> BrivanoEntries { get; set; } = new List<BrivanoEntry>();

        /// <summary>
        /// Gridline and Y-label step sizes; YValueSpace picks one of them from MaxValue.
        /// </summary>
        const int megaYValueSpace = 20;
        const int largeYValueSpace = 10;
        const int smallYValueSpace = 2;

        public BrivanoLineChart()
        {
            PointSize = 15;
        }

        /// <summary>
        /// Never below MaxValue, since MinValue is at most 0; values 3.2 and 7.6 give 8 - 0 = 8.
        /// </summary>
        public float ValueRange => (MaxValue - MinValue);

        /// <summary>
        /// Bottom of the plot in canvas pixels, set in DrawContent; the tap guide line, the date
        /// label and the gradient end all use it.
        /// </summary>
        public float YOrigen { get; set; }


        /// <summary>
        /// It has no assignment, so it keeps 0 and XOrigin equals FixedXOrigin.
        /// </summary>
        readonly float xDiff;
        private float XOrigin => FixedXOrigin + xDiff;

        /// <summary>
        /// With Margin 20 this is 10 when titles are hidden and 40 otherwise, which leaves room for
        /// the rotated Y title.
        /// </summary>
        public float FixedXOrigin => HideTitles ? Margin / 2 : Margin * 2;
        public float ScreenScale { get; set; }
        public float ParentViewWidth { get; set; }
        public float CanvasWidth { get; set; }
        public float CanvasHeight { get; set; }
        public bool HideYAxis { get; set; }
        public bool HideTitles { get; set; }

        public BrivanoEntry TappedEntry { get; set; }

        public SKTypeface BariolBoldFace => SkiaSharpHelper.OutfitSemiBold;

        public SKTypeface BariolFace => SkiaSharpHelper.OutfitRegular;

        /// <summary>
        /// CreateGradient multiplies the top alpha by this before casting it to a byte.
        /// </summary>
        public float AnimationScale;
        /// <summary>
        /// The unit added after the tapped value: cm or kg when metric, otherwise inch or lb,
        /// picked by ValueType.
        /// </summary>
        private string XUnit => UseMetric ?
        (ValueType == BrivanoEntryValueType.Height ? AppResources.Cm : AppResources.Kg) :
        (ValueType == BrivanoEntryValueType.Height ? AppResources.Inch : AppResources.Lb);

        /// <summary>
        /// Capped at 0 so the value axis always includes zero.
        /// </summary>
        public float MinValue => BrivanoEntries.Any() ? Math.Min(0, BrivanoEntries.Min(x => x.Value)) : 0;

        /// <summary>
        /// Rounded up so the top gridline falls on a whole number: 7.6 gives 8, and data with only
        /// negative values gives 0.
        /// </summary>
        public float MaxValue => BrivanoEntries.Any() ? (float)Math.Ceiling((double)Math.Max(0, BrivanoEntries.Max(x => x.Value))) : 0;

        public float MaxAge => BrivanoEntries.Any() ? Math.Max(0, BrivanoEntries.Max(x => x.Age)) : 0;

        /// <summary>
        /// Returns the first entry whose Age equals MaxAge; null when the list is empty or every
        /// age is negative, because MaxAge is then 0.
        /// </summary>
        private BrivanoEntry MaxAgeEnrty
        {
            get
            {
                if (!BrivanoEntries.Any()) return null;
                foreach (var item in BrivanoEntries)
                    if (item.Age == MaxAge) return item;
                return null;
            }
        }

        private float VisibleMonths => 12;
        /// <summary>
        /// Space above the plot: 50 with the default Margin of 20.
        /// </summary>
        public float TopSpace => Margin * 2.5f;

        public void Draw(SKCanvas canvas, int width, int height)
        {
            var contentBounds = new SKRect(0, 0, width, height);

            // Fills the whole canvas with the page color before anything else is drawn.
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = AppColors.PageBackgroundColor.ToSKColor()
            })
                canvas.DrawRect(contentBounds, paint);

            DrawContent(canvas, width, height);
        }

        public virtual void DrawContent(SKCanvas canvas, int width, int height)
        {
            CanvasWidth = width;
            CanvasHeight = height;

            // Footer and plot sizes are needed before the points, because a point's Y position
            // scales with plot height.
            var footerHeight = CalculateFooterHeight();
            var plotSize = CalculatePlotSize(width, height, footerHeight);
            var points = CalculatePoints(plotSize);
            // For a 600 px tall canvas with titles shown, plot height is 600 - 50 - 64 = 486, so
            // YOrigen is 536.
            YOrigen = plotSize.Height + TopSpace;

            if (!HideYAxis)
                DrawYLabels(canvas, points, plotSize);
            DrawYLines(canvas, points, plotSize);
            DrawLine(canvas, points, plotSize);
            DrawPoints(canvas, points);
            DrawXLabels(canvas, points, plotSize, footerHeight);
            // Runs after the line, points and month labels, so the strip hides anything drawn left
            // of the Y labels; titles and the tap marker come later and stay visible.
            DrawCoverUp(canvas, width, height);

            if (!HideTitles)
            {
                // Passing the scaled parent width centers the X title within the visible view
                // width rather than the full canvas.
                DrawXTitle(canvas, ParentViewWidth * ScreenScale, height, footerHeight);
                DrawYTitle(canvas, width, height, footerHeight);
            }

            // Drawn last so the selected marker and its labels sit on top of everything else.
            DrawPoint(canvas);
        }

        float XDistance()
        {
            // Pixels per month across the parent view: with ParentViewWidth 360, ScreenScale 3 and
            // titles shown, (1080 - 40 - 40) / 12 ≈ 83.3; ages over 12 months extend past that
            // width.
            var d = (((ParentViewWidth * ScreenScale) - FixedXOrigin) - (Margin * 2)) / VisibleMonths;
            return d;
        }

        public SKPoint[] CalculatePoints(SKSize plotSize)
        {
            var points = new List<SKPoint>();
            var d = XDistance();

            for (int i = 0; i < BrivanoEntries.Count(); i++)
            {
                BrivanoEntry entry = BrivanoEntries.ElementAt(i);
                // With the spacing above, an entry at 6 months lands about 500 px right of
                // XOrigin.
                var x = XOrigin + (d * entry.Age);
                // MaxValue maps to TopSpace and MinValue to the plot bottom; 7.6 on a 0–8 range
                // with a 486 px plot sits at 50 + 0.05 × 486 ≈ 74.
                var y = TopSpace + ((MaxValue - entry.Value) / ValueRange) * plotSize.Height;
                var p = new SKPoint(x, y);
                points.Add(p);
                entry.ScreenPosition = p;
            }

            return points.ToArray();
        }

        public float CalculateFooterHeight()
        {
            // Margin plus 1.5 text heights gives 20 + 24 = 44 when titles are hidden; the extra
            // Margin for the X title makes it 64.
            return HideTitles ? Margin + LabelTextSize * 1.5f : Margin + LabelTextSize * 1.5f + Margin;
        }

        public SKSize CalculatePlotSize(int width, int height, float footerHeight)
        {
            // Uses the canvas width, whereas XDistance uses the parent view width.
            var plotWidth = width - FixedXOrigin - Margin;
            var plotHeight = height - TopSpace - footerHeight;

            return new SKSize(plotWidth, plotHeight);
        }

        public void HandleTap(float x, float y)
        {
            var tap = new SKPoint(x, y);

            // The start value is larger than any likely distance; strict less-than keeps the first
            // of two equally close entries.
            var minDist = 10000f;
            int index = -1;
            var i = 0;
            if (BrivanoEntries.Count > 0)
            {
                foreach (BrivanoEntry entry in BrivanoEntries)
                {
                    var d = SKPoint.Distance(entry.ScreenPosition, tap);
                    if (d < minDist)
                    {
                        index = i;
                        minDist = d;
                    }
                    i++;
                }
            }

            // A tap counts only within 100 px of a point; a tap farther from every point keeps the
            // previous selection.
            if (index > -1 && minDist < 100f)
                TappedEntry = BrivanoEntries.ElementAt(index);
        }

        /// <summary>
        /// Called with a counter that cycles from 0 to 5, so only every sixth month gets a number.
        /// </summary>
        private bool ShowXDigit(int i)
        {

            if (i == 0) return true;
            return false;
        }

        public void SelectLastEntry()
        {
            // Selects the last list item, which is the oldest age only if the list is sorted that
            // way.
            if (BrivanoEntries != null && BrivanoEntries.Count > 0)
                TappedEntry = BrivanoEntries.Last();
        }

        private void DrawPoint(SKCanvas canvas)
        {
            if (TappedEntry != null)
            {
                var paintLine = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = LineColor,
                    StrokeWidth = PointSize * 0.3f,
                    IsAntialias = true
                };

                var currentLinePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = CurrentLineColor,
                    IsAntialias = true
                };
                var x = TappedEntry.ScreenPosition.X;
                var y = TappedEntry.ScreenPosition.Y;

                // Vertical guide from near the top of the canvas down to the plot bottom at the
                // selected x.
                canvas.DrawLine(x, 10, x, YOrigen, currentLinePaint);
                // A filled disc and then a white outline of the same radius.
                canvas.DrawCircle(TappedEntry.ScreenPosition.X, TappedEntry.ScreenPosition.Y, PointSize * 0.7f, paintLine);
                paintLine.Style = SKPaintStyle.Stroke;
                paintLine.Color = SKColors.White;
                canvas.DrawCircle(TappedEntry.ScreenPosition.X, TappedEntry.ScreenPosition.Y, PointSize * 0.7f, paintLine);

                var labelBgPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = AppColors.Primary500Color.ToSKColor(),
                    IsAntialias = true
                };

                // Entries under one month get the badge and date starting at the point instead of
                // centered on it, so neither extends left of the point.
                var firstEntryIsBaby = TappedEntry.Age < 1;

                // Badge size in unscaled units; it is drawn under Scale(ScreenScale), so a scale
                // of 3 makes it 204 × 78 px.
                var rect = new SKRect(0, 0, 68, 26);
                // Value rounded to two decimals with the unit, e.g. "7.6" plus the kg text.
                var valueString = Math.Round(TappedEntry.Value, 2).ToString() + " " + XUnit;

                canvas.Save();
                var rectTranslatedX = firstEntryIsBaby ? TappedEntry.ScreenPosition.X : TappedEntry.ScreenPosition.X - (rect.Width / 2 * ScreenScale);
                // Places the badge above the point, leaving a gap of PointSize.
                var rectTranslatedY = TappedEntry.ScreenPosition.Y - rect.Height * ScreenScale - PointSize;

                canvas.Translate(rectTranslatedX, rectTranslatedY);

                var font = BariolBoldFace.ToFont(LabelTextSize);

                var textBgPaint = new SKPaint
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = BackgroundColor,
                    IsAntialias = true
                };

                var textWidth = font.MeasureText(valueString);

                // The scale applies only to the rectangle and is undone before the text, whose
                // offsets are worked out in pixels.
                canvas.Scale(ScreenScale);
                canvas.DrawRoundRect(rect, 4, 4, labelBgPaint);
                canvas.Scale(1f / ScreenScale);

                // Centers the text across the scaled badge; a height / 1.7 offset puts the
                // baseline a little below the badge's middle.
                var textTranslatedX = (rect.Width * ScreenScale) / 2 - textWidth / 2;
                var textTranslatedY = (rect.Height / 1.7f) * ScreenScale;

                canvas.DrawText(valueString, textTranslatedX, textTranslatedY, font, textBgPaint);

                canvas.Restore();

                var dateRect = new SKRect(0, 0, 60, 16);
                var dateString = TappedEntry.Date;
                // The date text uses a 9-unit font scaled by ScreenScale.
                var footerFont = BariolBoldFace.ToFont(9 * ScreenScale);

                var footerPaint = new SKPaint
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = AxisColor,
                    IsAntialias = true
                };

                var dateWidth = font.MeasureText(dateString);
                var dateBgTranslatedX = firstEntryIsBaby ? TappedEntry.ScreenPosition.X : TappedEntry.ScreenPosition.X - ((dateRect.Width * ScreenScale) / 2);
                // The date box sits just above the plot bottom, 1.1 box heights up.
                var dateBgTranslatedY = YOrigen - dateRect.Height * ScreenScale * 1.1f;

                canvas.Translate(dateBgTranslatedX, dateBgTranslatedY);

                var dateTextTranslatedX = (dateRect.Width * ScreenScale) / 2 - dateWidth / 2;
                // Adds a fraction of the x-height to the box's half-height so the text sits near
                // the box's middle.
                var dateTextTranslatedY = (dateRect.Height * ScreenScale) / 2 + footerFont.Metrics.XHeight / 2.5f;
                canvas.DrawText(dateString, dateTextTranslatedX, dateTextTranslatedY, footerFont, footerPaint);
            }
        }

        void DrawLine(SKCanvas canvas, SKPoint[] points, SKSize itemSize)
        {
            // Drawing a line needs at least two points; a single entry shows only as its dot.
            if (points.Length > 1)
                using (var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = LineColor,
                    StrokeWidth = LineSize,
                    IsAntialias = true
                })
                {
                    var path = new SKPath { FillType = SKPathFillType.Winding };
                    // The path starts at the first point and visits every point in list order, so
                    // unsorted ages would zigzag.
                    path.MoveTo(points.First());

                    var count = points.Length;
                    for (int i = 0; i < count; i++)
                    {
                        path.LineTo(points[i]);
                    }

                    canvas.DrawPath(path, paint);
                }
        }

        SKShader CreateGradient(SKPoint[] points, byte alpha = 255)
        {
            // Finds the highest point, the one with the smallest Y, so the gradient runs from the
            // top of the data down to YOrigen.
            float minY = 100000;
            foreach (var p in points)
                if (p.Y < minY)
                    minY = p.Y;
            var pointY = minY;
            var lineY = YOrigen;

            // Scales the top opacity by AnimationScale: alpha 32 at scale 0.5 gives 16.
            byte alphaAnimated = (byte)(alpha * AnimationScale);
            var topColor = LineColor.WithAlpha(alphaAnimated);
            var bottomColor = LineColor.WithAlpha(0);
            return SKShader.CreateLinearGradient(
                new SKPoint(0, pointY),
                new SKPoint(0, lineY),
                new SKColor[] { topColor, bottomColor },
                null,
                SKShaderTileMode.Repeat);
        }
        void DrawPoints(SKCanvas canvas, SKPoint[] points)
        {
            if (points.Length == 0)
                return;

            for (int i = 0; i < points.Length; i++)
            {
                var entry = BrivanoEntries.ElementAt(i);
                var point = points[i];

                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = LineColor,
                    StrokeWidth = PointSize * 0.3f,
                    IsAntialias = true
                };
                // Radius is half of PointSize: 7.5 px with the constructor's 15.
                canvas.DrawCircle(point.X, point.Y, PointSize / 2, paint);
            }
        }

        void DrawYLabels(SKCanvas canvas, SKPoint[] points, SKSize plotSize)
        {
            if (points.Length == 0)
                return;

            var start = TopSpace;

            // Labels run from 0 to one above MaxValue, and only multiples of YValueSpace are
            // drawn, so MaxValue 8 gives 0, 2, 4, 6, 8; values below 0 get no labels.
            var maxY = MaxValue + ExtraYValueSpace();
            for (int i = 0; i <= maxY; i++)
            {
                // Same mapping as CalculatePoints, so each label lines up with its gridline and
                // with points of that value.
                var y = start + ((MaxValue - i) / ValueRange) * plotSize.Height;
                using (new SKAutoCanvasRestore(canvas))
                {
                    var font = BariolBoldFace.ToFont(LabelTextSize);

                    using (SKPaint paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = AxisColor;
                        paint.IsStroke = false;
                        var label = i.ToString();

                        // SKAutoCanvasRestore undoes this translation at the end of each pass.
                        canvas.Translate(FixedXOrigin, y);
                        var number = YValueSpace();
                        if (i % (number) == 0)
                        {
                            var textWidth = font.MeasureText("0");
                            var textHeight = font.Metrics.XHeight;

                            // Placed 1.5 widths of "0" left of FixedXOrigin and lowered by half
                            // the x-height so it sits centered on the line.
                            canvas.DrawText(label, -textWidth * 1.5f, textHeight / 2, font, paint);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// MaxValue 150 gives a line every 20, MaxValue 50 every 10, and MaxValue 8 every 2.
        /// </summary>
        public int YValueSpace()
        {
            if (MaxValue > 90)
                return megaYValueSpace;
            if (MaxValue > 20)
                return largeYValueSpace;
            return smallYValueSpace;
        }

        public int ExtraYValueSpace()
        {
            return 1;
        }

        void DrawYLines(SKCanvas canvas, SKPoint[] points, SKSize plotSize)
        {
            // With no entries it draws a placeholder grid for a 0–18 scale; MaxValue is then 0, so
            // YValueSpace gives full-width lines at 0, 2, …, 18.
            if (points.Length == 0)
            {
                // This evaluates to 18, the top of the placeholder scale.
                var monthsVisible = Enumerable.Range(0, 18).Count();
                var start = TopSpace;

                var maxY = 18;
                var minY = 0;
                var diff = (float)maxY - (float)minY;
                var visibleMonths = plotSize.Width / VisibleMonths;

                for (int i = 0; i <= monthsVisible; i++)
                {
                    // maxY - i is an integer but diff is a float, so the ratio keeps its fraction.
                    var y = start + ((maxY - i) / diff) * plotSize.Height;
                    using (new SKAutoCanvasRestore(canvas))
                    {
                        var font = BariolBoldFace.ToFont(LabelTextSize);

                        using (SKPaint paint = new SKPaint())
                        {
                            paint.IsAntialias = true;
                            paint.Color = CurrentLineColor;
                            paint.IsStroke = false;
                            var l = 5 * ScreenScale;
                            var m = 5 * ScreenScale;
                            // Dashes and gaps are 5 units each, scaled to pixels.
                            paint.PathEffect = SKPathEffect.CreateDash(new float[] { l, l }, m);
                            canvas.Translate(XOrigin, y);
                            var number = YValueSpace();
                            if (i % (number) == 0)
                            {
                                var width = plotSize.Width;
                                canvas.DrawLine(0, 0, width, 0, paint);
                            }
                        }
                    }
                }

                return;
            }


            var start2 = TopSpace;

            // Lines go one step past the rounded maximum, the same range as DrawYLabels.
            var maxY2 = Math.Ceiling(MaxValue) + ExtraYValueSpace();
            var visibleMonths2 = plotSize.Width / VisibleMonths;
            // Length that covers MaxAge months at plot width / 12 pixels per month.
            var monthsVisible2 = MaxAge * visibleMonths2;
            for (int i = 0; i <= maxY2; i++)
            {
                var y = start2 + ((MaxValue - i) / ValueRange) * plotSize.Height;
                using (new SKAutoCanvasRestore(canvas))
                {
                    var font = BariolBoldFace.ToFont(LabelTextSize);

                    using (SKPaint paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = CurrentLineColor;
                        paint.IsStroke = false;
                        var l = 5 * ScreenScale;
                        var m = 5 * ScreenScale;
                        paint.PathEffect = SKPathEffect.CreateDash(new float[] { l, l }, m);
                        canvas.Translate(XOrigin, y);
                        var number = YValueSpace();
                        if (i % (number) == 0)
                        {
                            // If the oldest entry is under 13 months, lines span the full plot
                            // width; otherwise they stop a Margin past the oldest month, e.g.
                            // MaxAge 24 with 80 px months gives 1940 px.
                            if (MaxAgeEnrty != null && MaxAgeEnrty.Age < 13)
                            {
                                var width = plotSize.Width;
                                canvas.DrawLine(0, 0, width, 0, paint);
                            }
                            else
                                canvas.DrawLine(0, 0, monthsVisible2 + Margin, 0, paint);
                        }
                    }
                }
            }
        }
        void DrawXLabels(SKCanvas canvas, SKPoint[] points, SKSize plotSize, float footerHeight)
        {
            int withMonthDigitCheck = 0;

            var d = XDistance();
            var monthSpace = 0f;

            // At least 12 months are always marked, so short histories still fill the view.
            var max = MaxAge;
            if (max < 12)
                max = 12;
            for (int i = 0; i <= max; i++)
            {
                var width = XOrigin;
                // The baseline sits two text sizes below the plot bottom.
                var height = plotSize.Height + TopSpace + LabelTextSize * 2;
                // x is XOrigin plus i times the month spacing, the same spacing used for the
                // points.
                var x = width + monthSpace;

                using (new SKAutoCanvasRestore(canvas))
                {
                    var font = BariolBoldFace.ToFont(LabelTextSize);

                    using (SKPaint paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = AxisColor;
                        paint.IsStroke = false;
                        var label = i.ToString();
                        // Months 0, 6, 12, … get a number; the others get a short tick.
                        var draw = ShowXDigit(withMonthDigitCheck);
                        if (draw)
                        {
                            var textWidth = font.MeasureText(label);
                            canvas.DrawText(label, x - textWidth / 2, height, font, paint);
                        }
                        else
                        {
                            // The tick rises 0.6 text sizes from the label baseline.
                            canvas.DrawLine(x, height, x, height - LabelTextSize * 0.6f, paint);
                        }
                    }
                }
                monthSpace += d;
                withMonthDigitCheck += 1;  
                // Resetting the counter at 6 makes ShowXDigit true every sixth month.
                if (withMonthDigitCheck == 6) withMonthDigitCheck = 0;
            }
        }

        void DrawCoverUp(SKCanvas canvas, float width, float height)
        {
            var font = BariolBoldFace.ToFont(LabelTextSize);

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = BackgroundColor,
                IsAntialias = true
            };
            var label = MaxValue.ToString();
            var textWidth = font.MeasureText(label);

            // The strip's right edge is FixedXOrigin minus 1.5 widths of the MaxValue text;
            // FixedXOrigin 40 and a 20 px label leave a 10 px strip.
            canvas.DrawRect(0, 0, FixedXOrigin - textWidth * 1.5f, height, paint);
        }

        void DrawXTitle(SKCanvas canvas, float width, float height, float footerHeight)
        {
            var font = BariolBoldFace.ToFont(LabelTextSize);
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = LineColor,
                IsAntialias = true
            };
            var label = AppResources.Age_Months.ToUpper();
            var textWidth = font.MeasureText(label);
            // Centered on the given width, with its baseline half a Margin above the bottom.
            canvas.DrawText(label, width / 2 - textWidth / 2, height - Margin / 2, font, paint);
        }

        public void DrawYTitle(SKCanvas canvas, float width, float height, float footerHeight)
        {
            var font = BariolFace.ToFont(LabelTextSize);
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = LineColor,
                IsAntialias = true
            };

            var title = "";
            if (ValueType == BrivanoEntryValueType.Height)
                title = UseMetric ? AppResources.Height_Cm.ToUpper() : AppResources.Height_In.ToUpper();
            else
                title = UseMetric ? AppResources.Weight_Kg.ToUpper() : AppResources.Weight_lb.ToUpper();

            var textWidth = font.MeasureText(title);
            canvas.Save();
            // Rotating −90° about the text's start makes it read from bottom to top, and starting
            // textWidth / 2 below mid-height centers it vertically.
            canvas.RotateDegrees(-90, Margin, (height / 2) + textWidth / 2);
            canvas.DrawText(title, Margin, (height / 2) + textWidth / 2, font, paint);
            canvas.Restore();
        }
    }
}
