/*
 * Draws an age-sorted series of BrivanoEntry items through the Chart object and replays a short
 * gradient animation whenever the data or the value type changes. The ItemsSource and ValueType
 * property callbacks push their new values into Chart, clear TappedEntry, call InvalidateSurface
 * and restart the animation. Touch and tap input is converted from view coordinates into canvas
 * pixels by ConvertToPixel before Chart.HandleTap sees it. The timer callback and
 * StartGradientAnimation share continueAnimation and animationGeneration, so each restart takes
 * over from any timer that is still running.
 */
using System.Collections;
using SkiaSharp;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using System;
using System.Collections.Generic;
using EvriLia.Maui.Helpers.TouchTracking;
using Application = Microsoft.Maui.Controls.Application;

namespace GarriTix.Controls.Charts
{
    public class BrivanoChartView : ChartView
    {
        /// <summary>
        /// Only a List&lt;BrivanoEntry&gt; is acted on. Null or any other IEnumerable is stored
        /// but leaves the chart and the drawing unchanged.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BrivanoChartView), null, propertyChanged: ItemsSourceChanged);

        /// <summary>
        /// Defaults to Weight; each change is copied into Chart.ValueType and restarts the
        /// animation.
        /// </summary>
        public static readonly BindableProperty ValueTypeProperty =
           BindableProperty.Create(nameof(ValueType), typeof(BrivanoEntryValueType), typeof(BrivanoChartView), BrivanoEntryValueType.Weight, propertyChanged: ValueTypeChanged);

        /// <summary>
        /// Has no change callback, so setting it neither redraws the chart nor starts an animation.
        /// </summary>
        public static readonly BindableProperty SelectedBirthDateProperty =
         BindableProperty.Create(nameof(SelectedBirthDate), typeof(DateTime), typeof(BrivanoChartView), default(DateTime));

        /// <summary>
        /// Set to true by each StartGradientAnimation call and to false once the scale reaches 1;
        /// the timer callback returns this value, and returning false stops the timer.
        /// </summary>
        private bool continueAnimation = true;

        /// <summary>
        /// Incremented by each StartGradientAnimation call; a timer callback whose captured value
        /// no longer matches stops itself, so only the latest animation keeps updating
        /// AnimationScale.
        /// </summary>
        private int animationGeneration;

        public BrivanoChartView()
        {
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public BrivanoEntryValueType ValueType
        {
            get { return (BrivanoEntryValueType)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        public DateTime SelectedBirthDate
        {
            get
            {
                return (DateTime)GetValue(SelectedBirthDateProperty);
            }
            set
            {
                SetValue(SelectedBirthDateProperty, value);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = (BrivanoChartView)bindable;
            if (obj == null)
            {
                return;
            }

            if (newValue is List<BrivanoEntry> lst)
            {
                var chart = obj.Chart;
                if (chart != null)
                {
                    // Sorts the bound list itself in place by ascending Age, so the caller's list
                    // order changes too, and Chart keeps a reference to that same list.
                    lst.Sort((s1, s2) => s1.Age.CompareTo(s2.Age));
                    chart.BrivanoEntries = lst;
                    // Clears TappedEntry so no earlier tap selection carries over to the new list.
                    chart.TappedEntry = null;
                }
                // These calls run even when Chart is null; StartGradientAnimation then does
                // nothing.
                obj.InvalidateSurface();
                obj.StartGradientAnimation();
            }
        }

        static void ValueTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = (BrivanoChartView)bindable;
            if (obj == null)
            {
                return;
            }

            // A boxed enum value always matches this pattern, so only a null newValue is skipped.
            if (newValue is BrivanoEntryValueType type)
            {
                var chart = obj.Chart;
                if (chart != null)
                {
                    chart.ValueType = type;
                    chart.TappedEntry = null;
                }
                obj.InvalidateSurface();
                obj.StartGradientAnimation();
            }
        }

        /// <summary>
        /// Subtracts the view's Bounds origin and scales by CanvasSize over the view size; for
        /// example, with Width 200, CanvasSize.Width 600 and Bounds.X 0, an X of 50 becomes 150.
        /// </summary>
        private SKPoint ConvertToPixel(Point pt)
        {
            return new SKPoint
                (
                    (float)(this.CanvasSize.Width * (pt.X - this.Bounds.Location.X) / this.Width),
                    (float)(this.CanvasSize.Height * (pt.Y - this.Bounds.Location.Y) / this.Height)
                );
        }

        void OnTouchEffectTouchAction(object sender, TouchActionEventArgs args)
        {
            if (args != null)
            {
                var chart = this.Chart;
                if (chart != null)
                {
                    SKPoint point = ConvertToPixel(new Point((float)args.Location.X, (float)args.Location.Y));

                    // Only Pressed reaches HandleTap; every other touch type still falls through
                    // to InvalidateSurface below.
                    switch (args.Type)
                    {
                        case TouchActionType.Pressed:
                            chart.HandleTap(point.X, point.Y);
                            break;
                    }
                    this.InvalidateSurface();
                }
            }
        }

        /// <summary>
        /// Follows the same path as a Pressed touch: the point goes through ConvertToPixel before
        /// Chart.HandleTap receives it.
        /// </summary>
        public void OnTappedAction(Point point)
        {
            var chart = this.Chart;
            if (chart != null)
            {
                SKPoint skPoint = ConvertToPixel(new Point((float)point.X, (float)point.Y));
                chart.HandleTap(skPoint.X, skPoint.Y);
                this.InvalidateSurface();
            }
        }

        public void StartGradientAnimation()
        {
            var lineChart = this.Chart;
            if (lineChart != null)
            {
                // Captured by the timer lambda, so each call counts up from 0 independently of any
                // earlier animation.
                float scale = 0.0f;

                this.continueAnimation = true;
                int generation = ++this.animationGeneration;

                // Ticks about 30 times a second on the application's dispatcher; the lambda's
                // return value decides whether the timer keeps running.
                Application.Current.Dispatcher.StartTimer(TimeSpan.FromSeconds(0.03333333333333333), () =>
                {
                    if (generation != this.animationGeneration)
                    {
                        return false;
                    }

                    // Grows by 0.05 per tick, so the scale climbs from 0 to about 1 over roughly
                    // twenty ticks, about two-thirds of a second.
                    scale += 0.05f;

                    lineChart.AnimationScale = scale;
                    this.InvalidateSurface();
                    // The timer stops only after the frame that reaches or passes 1 has been
                    // invalidated.
                    if (scale >= 1.0f)
                    {
                        this.continueAnimation = false;
                    }

                    return this.continueAnimation;
                });
            }
        }

        private struct TouchPoint
        {
            public int CornerIndex { get; set; }

            public SKPoint Offset { get; set; }
        }
    }
}
