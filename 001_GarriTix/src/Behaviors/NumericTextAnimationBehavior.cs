/*
 * Animates a label's text so it counts up to a bound integer. Setting Value runs ValueChanged,
 * which calls AnimateText when the value rises or is reset to zero. AnimateText cancels any
 * running count by swapping the shared cancellation source, then runs ExecuteAnimateText on a
 * worker thread. That loop moves the private _currentValue toward Value once every Tick
 * milliseconds and posts each rounded number to the main thread, so a count takes roughly
 * Duration. The behavior copies the label's binding context, so Value can be bound against the
 * label's data.
 */
using System.ComponentModel;
using System.Globalization;

namespace GarriTix.Behaviors
{
    public class NumericTextAnimationBehavior : Behavior<Label>
    {
        private const int DefaultDuration = 1000; // milliseconds
        private const int DefaultTick = 25; // milliseconds
        /// <summary>
        /// Starting at -1 means the first assignment of 0 or more counts as a rise in ValueChanged
        /// and starts an animation.
        /// </summary>
        private const int DefaultValue = -1;

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                nameof(Value),
                typeof(int),
                typeof(NumericTextAnimationBehavior),
                DefaultValue,
                BindingMode.TwoWay,
                propertyChanged: ValueChanged);

        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(
                nameof(Duration),
                typeof(int),
                typeof(NumericTextAnimationBehavior),
                DefaultDuration,
                BindingMode.TwoWay);

        public static readonly BindableProperty TickProperty =
            BindableProperty.Create(
                nameof(Tick),
                typeof(int),
                typeof(NumericTextAnimationBehavior),
                DefaultTick,
                BindingMode.TwoWay);

        /// <summary>
        /// Replaced on each AnimateText call and the old source is cancelled, so an older loop
        /// stops at its next cancellation check.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The last value shown, kept as a float so fractional steps add up; it persists between
        /// runs, so a new count starts from where the previous one reached.
        /// </summary>
        private float _currentValue;

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Duration
        {
            get => (int)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public int Tick
        {
            get => (int)GetValue(TickProperty);
            set => SetValue(TickProperty, value);
        }

        public Label AssociatedObject { get; private set; }

        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);

            // Kept so the main-thread callbacks in ExecuteAnimateText can write to the label; they
            // skip the write once this is cleared.
            AssociatedObject = bindable;

            // Set the binding context
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            // Keeps the behavior's context in step with later changes to the label's context, so
            // bindings on Value follow it.
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            base.OnDetachingFrom(bindable);

            // Any text update still queued on the main thread checks for null, so after this it
            // changes nothing.
            AssociatedObject = null;

            bindable.BindingContextChanged -= OnBindingContextChanged;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Runs both for the behavior's own context changes and, through the handler above, for the
        /// label's; while attached it replaces any context set on the behavior with the label's.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (AssociatedObject != null)
                BindingContext = AssociatedObject.BindingContext;
        }

        private static void ValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (NumericTextAnimationBehavior)bindable;
            // Decreases other than a reset to zero are ignored, so the label keeps its old text when the value drops.
            if ((int)newValue >= (int)oldValue || (int)newValue == 0)
            {
                behavior.AnimateText();
            }
        }

        private void AnimateText()
        {
            // Cancel any previous animation tasks
            var localCts = Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource());
            // The new source is stored before the old one is cancelled, so the new loop never
            // receives a cancelled token.
            localCts.Cancel();

            var ct = _cancellationTokenSource.Token;

            // Launch the animation task
            try
            {
                // The task is not awaited; its token only stops it from starting if cancelled
                // first, and later cancellation is checked inside the loop.
                Task.Run(() => ExecuteAnimateText(ct), ct);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void ExecuteAnimateText(CancellationToken cancellationToken)
        {
            // With the defaults this is 1000 / 25 = 40 steps; integer division drops any
            // remainder.
            var nbTicks = Duration / Tick;

            // A reset to zero is shown at once and also resets the counter, so the next rise
            // counts up from 0.
            if (Value == 0)
            {
                _currentValue = Value;

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (AssociatedObject != null)
                    {
                        AssociatedObject.Text = Value.ToString();
                    }
                });
            }

            if (_currentValue < Value)
            {
                // The step is fixed for the whole run: counting from 0 to 200 with the defaults
                // gives 200 / 40 = 5 per tick; the 0.01 floor keeps very small gaps moving.
                var step = (float)Math.Max(0.01, (Value - _currentValue) / nbTicks);

                while (_currentValue < Value)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    // The last step is clamped so the loop ends exactly on Value instead of
                    // overshooting it.
                    if (_currentValue + step <= Value)
                        _currentValue += step;
                    else
                        _currentValue = Value;

                    // The lambda reads _currentValue when it runs on the main thread, not when it
                    // is posted, so the text shows whatever step the field holds by then.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (AssociatedObject != null)
                        {
                            // Away-from-zero rounding shows 2.5 as 3.
                            AssociatedObject.Text =
                                Math.Round(_currentValue, MidpointRounding.AwayFromZero)
                                    .ToString(CultureInfo.InvariantCulture);
                            }
                        });

                    // Blocks the pool thread for Tick ms to pace the count; 40 ticks of 25 ms take
                    // about one second.
                    Thread.Sleep(Tick);
                }
            }
        }
    }
}
