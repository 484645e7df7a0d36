/*
 * A MAUI list row that builds two complete visual trees up front, an unselected one and a selected
 * one, each a Border around a grid holding a radio Border and a text Label. Changing IsSelected
 * swaps ContentView.Content between them. The style, Text and ShowRadioCircle properties write
 * into the matching parts of whichever trees they affect, so the hidden tree is already up to date
 * when it is swapped in. Every inner element is input-transparent, so taps reach the single
 * TapGestureRecognizer on the row. That recognizer runs Command with CommandParameter, drops taps
 * that come too soon after the last accepted one, and briefly disables the row after each run.
 */
using System;
using System.Windows.Input;

namespace EvriLia.Maui.Controls
{
    public class TmListRadioRowControl : ContentView
    {
        #region Parts
        /// <summary>
        /// Outer Border shown while IsSelected is false; it and ctlSelected are kept alive in
        /// fields so either can be reassigned to Content at any time.
        /// </summary>
        private readonly Border ctlUnselected;
        private readonly Border ctlRadioUnselected;

        /// <summary>
        /// Outer Border shown while IsSelected is true; it mirrors the unselected tree part for
        /// part so both can be styled separately.
        /// </summary>
        private readonly Border ctlSelected;
        private readonly Border ctlRadioSelected;

        private readonly Label unselectedTextLabel;
        private readonly Label selectedTextLabel;
        #endregion

        #region Constructor, destructor, Init
        public TmListRadioRowControl()
        {
            // Starts a day in the past so the first tap always passes the 500 ms check; the lambda
            // below captures this local, making it per-instance state.
            var lastClickTime = DateTime.Now.AddDays(-1);

            // Input transparency on every child lets taps fall through to the row's own gesture
            // recognizer instead of being consumed by a label or border.
            unselectedTextLabel = new()
            {
                InputTransparent = true,
            };

            ctlRadioUnselected = new()
            {
                InputTransparent = true,
            };

            // Grid.Add takes the view, then the column, then the row, so the radio border goes in
            // column 0 and the label in column 1.
            var gridUnselected = new Grid
            {
                InputTransparent = true,
                ColumnDefinitions =
                {
                    new() { Width = new(1, GridUnitType.Star) },
                    new() { Width = new(1, GridUnitType.Auto) },
                },
            };
            gridUnselected.Add(ctlRadioUnselected, 0, 0);
            gridUnselected.Add(unselectedTextLabel, 1, 0);

            ctlUnselected = new Border
            {
                Content = gridUnselected,
                InputTransparent = true,
            };

            selectedTextLabel = new()
            {
                InputTransparent = true,
            };

            ctlRadioSelected = new()
            {
                InputTransparent = true,
            };

            // Same layout as the unselected grid, so swapping trees changes only the styling, not
            // the arrangement.
            var gridSelected = new Grid
            {
                InputTransparent = true,
                ColumnDefinitions =
                {
                    new() { Width = new(1, GridUnitType.Star) },
                    new() { Width = new(1, GridUnitType.Auto) },
                },
            };
            gridSelected.Add(ctlRadioSelected, 0, 0);
            gridSelected.Add(selectedTextLabel, 1, 0);

            ctlSelected = new Border
            {
                Content = gridSelected,
                InputTransparent = true,
            };

            // IsSelected defaults to false and its changed callback does not fire for the default
            // value, so the unselected tree must be installed here.
            Content = ctlUnselected;

            var gesture = new TapGestureRecognizer();
            gesture.Tapped += (_, _) =>
            {
                // When there is no command or CanExecute returns false, the tap is ignored without
                // touching lastClickTime or IsEnabled.
                if (Command is null || !Command.CanExecute(CommandParameter))
                    return;

                // Measured from the last accepted tap only, since lastClickTime is updated after
                // this check: taps at 0, 300 and 600 ms run the command at 0 and 600 ms.
                if ((DateTime.Now - lastClickTime).TotalMilliseconds <= 500)
                {
                    // Too soon. Prevent click.
                    return;
                }
                lastClickTime = DateTime.Now;

                Command.Execute(CommandParameter);
                // Disabling the row after executing gives a second guard beside the time check;
                // the dispatcher timer below re-enables it after half a second.
                IsEnabled = false;

                Application.Current?
                    .Dispatcher.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                {
                    IsEnabled = true;
                    // Returning false stops the dispatcher timer after its first tick, so the row
                    // is re-enabled exactly once.
                    return false; //  Don't repeat the timer
                });
            };
            GestureRecognizers.Add(gesture);
        }

        #endregion

        #region Bindables

        #region Control style
        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }
        /// <summary>
        /// Its changed callback copies the new value onto the row's own Style, so setting this
        /// property styles the ContentView itself.
        /// </summary>
        public static readonly BindableProperty ControlStyleProperty =
            BindableProperty.Create(nameof(ControlStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                ControlStylePropertyChanged);

        static void ControlStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            ((TmListRadioRowControl)bindable).Style = (Style)newValue;
        }
        #endregion

        #region Unselected style
        public Style UnselectedBorderStyle
        {
            get => (Style)GetValue(UnselectedBorderStyleProperty);
            set => SetValue(UnselectedBorderStyleProperty, value);
        }
        /// <summary>
        /// Registered as an attached property, yet the callback casts the bindable to this control,
        /// so setting it on any other type throws InvalidCastException.
        /// </summary>
        public static readonly BindableProperty UnselectedBorderStyleProperty =
            BindableProperty.CreateAttached(nameof(UnselectedBorderStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                UnselectedBorderStylePropertyChanged);

        static void UnselectedBorderStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            // Applied to the stored Border whether or not it is currently shown, so the style is
            // already in place when selection changes.
            ctl.ctlUnselected.Style = (Style)newValue;
        }

        public Style UnselectedRadioBorderStyle
        {
            get => (Style)GetValue(UnselectedRadioBorderStyleProperty);
            set => SetValue(UnselectedRadioBorderStyleProperty, value);
        }
        /// <summary>
        /// Styles the radio border in the unselected tree only; the selected tree's radio border
        /// has its own property below.
        /// </summary>
        public static readonly BindableProperty UnselectedRadioBorderStyleProperty =
            BindableProperty.CreateAttached(nameof(UnselectedRadioBorderStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                UnselectedRadioBorderStylePropertyChanged);

        static void UnselectedRadioBorderStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            ctl.ctlRadioUnselected.Style = (Style)newValue;
        }

        #endregion

        #region Selected style
        public Style SelectedBorderStyle
        {
            get => (Style)GetValue(SelectedBorderStyleProperty);
            set => SetValue(SelectedBorderStyleProperty, value);
        }
        /// <summary>
        /// Styles the outer Border of the selected tree, which becomes Content only once IsSelected
        /// is true.
        /// </summary>
        public static readonly BindableProperty SelectedBorderStyleProperty =
            BindableProperty.CreateAttached(nameof(SelectedBorderStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                SelectedBorderStylePropertyChanged);

        static void SelectedBorderStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            ctl.ctlSelected.Style = (Style)newValue;
        }

        public Style SelectedRadioBorderStyle
        {
            get => (Style)GetValue(SelectedRadioBorderStyleProperty);
            set => SetValue(SelectedRadioBorderStyleProperty, value);
        }
        public static readonly BindableProperty SelectedRadioBorderStyleProperty =
            BindableProperty.CreateAttached(nameof(SelectedRadioBorderStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                SelectedRadioBorderStylePropertyChanged);

        static void SelectedRadioBorderStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            ctl.ctlRadioSelected.Style = (Style)newValue;
        }
        #endregion

        #region Text Style 
        public Style UnselectedTextStyle
        {
            get => (Style)GetValue(UnselectedTextStyleProperty);
            set => SetValue(UnselectedTextStyleProperty, value);
        }
        /// <summary>
        /// Text styles are split by state so the label can look different when selected; each
        /// applies only to its own tree's label.
        /// </summary>
        public static readonly BindableProperty UnselectedTextStyleProperty =
            BindableProperty.CreateAttached(nameof(UnselectedTextStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                UnselectedTextStylePropertyChanged);

        static void UnselectedTextStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            ctl.unselectedTextLabel.Style = (Style)newValue;
        }

        public Style SelectedTextStyle
        {
            get => (Style)GetValue(SelectedTextStyleProperty);
            set => SetValue(SelectedTextStyleProperty, value);
        }
        public static readonly BindableProperty SelectedTextStyleProperty =
            BindableProperty.CreateAttached(nameof(SelectedTextStyle), typeof(Style),
                typeof(TmListRadioRowControl), null, BindingMode.OneWayToSource, null,
                SelectedTextStylePropertyChanged);

        static void SelectedTextStylePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            ctl.selectedTextLabel.Style = (Style)newValue;
        }
        #endregion

        #region Command
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        /// <summary>
        /// Read when the tap happens, so rebinding the command later takes effect on the next tap.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand),
                typeof(TmListRadioRowControl));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        /// <summary>
        /// Passed to both CanExecute and Execute, so both calls see the same argument for a given
        /// tap.
        /// </summary>
        public static BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached(nameof(CommandParameter),
                typeof(object), typeof(TmListRadioRowControl), null);
        #endregion

        #region IsSelected
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
        /// <summary>
        /// Bound one way by default: tapping does not set this property, so selection changes only
        /// when the bound source pushes a new value.
        /// </summary>
        public static BindableProperty IsSelectedProperty =
            BindableProperty.Create(propertyName: nameof(IsSelected),
                returnType: typeof(bool), declaringType: typeof(TmListRadioRowControl), defaultValue: false,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: IsSelectedPropertyChanged);

        static void IsSelectedPropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;

            var selected = (bool)newValue;
            // Replaces the whole visual tree rather than restyling one, so state set on either
            // tree survives repeated toggling.
            ctl.Content = selected ?
                ctl.ctlSelected : ctl.ctlUnselected;
        }
        #endregion

        #region Text
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        /// <summary>
        /// The default is an empty string, and the callback fires only on change, so both labels
        /// start with no text until Text is set.
        /// </summary>
        public static BindableProperty TextProperty =
            BindableProperty.Create(propertyName: nameof(Text),
                returnType: typeof(string), declaringType: typeof(TmListRadioRowControl), defaultValue: "",
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: TextPropertyChanged);

        static void TextPropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;
            var text = (string)newValue;

            // Both labels get the same text so the row reads the same after a selection swap; a
            // null value is passed through to both unchanged.
            ctl.selectedTextLabel.Text = text;
            ctl.unselectedTextLabel.Text = text;
        }
        #endregion

        #region ShowRadioCircle
        public bool ShowRadioCircle
        {
            get => (bool)GetValue(ShowRadioCircleProperty);
            set => SetValue(ShowRadioCircleProperty, value);
        }
        /// <summary>
        /// Defaults to true, matching the radio borders' own default visibility, so nothing needs
        /// to run until the value first changes.
        /// </summary>
        public static BindableProperty ShowRadioCircleProperty =
            BindableProperty.Create(propertyName: nameof(ShowRadioCircle),
                returnType: typeof(bool), declaringType: typeof(TmListRadioRowControl), defaultValue: true,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: ShowRadioCirclePropertyChanged);

        static void ShowRadioCirclePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var ctl = (TmListRadioRowControl)bindable;

            // Both radio borders are set together so switching between the trees never shows a
            // circle that was meant to be hidden.
            ctl.ctlRadioSelected.IsVisible = (bool)newValue;
            ctl.ctlRadioUnselected.IsVisible = (bool)newValue;
        }
        #endregion

        #endregion
    }
}
