using System.Windows.Input;

namespace EvriLia.Maui.Controls
{
    /// <summary>
    /// TmButton class
    /// </summary>
    public partial class TmButton : ContentView
    {
        private DateTime lastClickTime;

        public TmButton()
        {
            InitializeComponent();
            // Starting one day in the past puts the first tap well outside the 2000 ms window in
            // TapGestureRecognizer_Tapped, so it is never suppressed.
            lastClickTime = DateTime.Now.AddDays(-1);
        }

        #region Public Bindable Properties

        /// <summary>
        /// Stores property of Style to be applied to the control
        /// </summary>
        public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(nameof(ControlStyle), typeof(Style), typeof(TmButton), null, BindingMode.OneWay, null, ControlStylePropertyChanged);

        /// <summary>
        /// Stores property of Style to be applied to the button border
        /// </summary>
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached(nameof(BorderStyle), typeof(Style), typeof(TmButton), null, BindingMode.OneWay, null, BorderStylePropertyChanged);

        /// <summary>
        /// Stores property of Style to be applied to the title label
        /// </summary>
        public static readonly BindableProperty TitleStyleProperty = BindableProperty.CreateAttached(nameof(TitleStyle), typeof(Style), typeof(TmButton), null, BindingMode.OneWay, null, TitleStylePropertyChanged);

        /// <summary>
        /// Stores property of Style to be applied to the icon label
        /// </summary>
        public static readonly BindableProperty IconFontStyleProperty = BindableProperty.CreateAttached(nameof(IconFontStyle), typeof(Style), typeof(TmButton), null, BindingMode.OneWay, null, IconFontStylePropertyChanged);

        /// <summary>
        /// Stores property of ICommand to be fired on button tap event
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TmButton));

        /// <summary>
        /// Stores property of CommandParameter to be passed to ICommand method defiend in CommandProperty Property
        /// </summary>
        public static BindableProperty CommandParameterProperty = BindableProperty.CreateAttached(nameof(CommandParameter), typeof(object), typeof(TmButton), null);

        /// <summary>
        /// Stores property for Title Text to be displayed on Button
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(TmButton), string.Empty, BindingMode.TwoWay, propertyChanged: TitleTextPropertyChanged);

        /// <summary>
        /// Stores property for Font Icon to be displayed on Button
        /// </summary>
        public static readonly BindableProperty FontIconTextProperty = BindableProperty.Create(nameof(FontIcon), typeof(string), typeof(TmButton), string.Empty, BindingMode.TwoWay, propertyChanged: FontIconTextPropertyChanged);

        /// <summary>
        /// Stores property for IsValid to make the control appears active or not active
        /// </summary>
        public static BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(TmButton), true, BindingMode.OneWay, null, IsValidPropertyChanged);

        /// <summary>
        /// Stores property for AddTapDelay to ignore repeated taps shortly after an accepted one
        /// </summary>
        public static BindableProperty AddTapDelayProperty = BindableProperty.Create(nameof(AddTapDelay), typeof(bool), typeof(TmButton), true, BindingMode.OneWay);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and sets Command Property for the class
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets CommandParameter Property for the class
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets TitleText Property for the class
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// Gets and sets FontIcon Property for the class
        /// </summary>
        public string FontIcon
        {
            get { return (string)GetValue(FontIconTextProperty); }
            set { SetValue(FontIconTextProperty, value); }
        }

        /// <summary>
        /// Gets and sets IsValid Property for the class
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Gets and sets AddTapDelayProperty Property for the class
        /// </summary>
        public bool AddTapDelay
        {
            get { return (bool)GetValue(AddTapDelayProperty); }
            set
            {
                SetValue(AddTapDelayProperty, value);
            }
        }

        /// <summary>
        /// Property changed event
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null title leaves the previous text and margins unchanged.
            if(newValue == null)
            {
                return;
            }
            TmButton button = (TmButton)bindable;
            // The null-coalescing fallback keeps the label text non-null if ToString returns null.
            button.TitleCtl.Text = newValue.ToString() ?? string.Empty;
            // With an icon, the title keeps only a right margin of 10 and the grid spacing
            // separates it from the icon. Without one, it gets 10 on both sides.
            button.TitleCtl.Margin = !string.IsNullOrEmpty(button.IconLabelCtl.Text) ?
                                            new Thickness(0, 0, 10, 0) :    // icon text exists
                                            new Thickness(10, 0, 10, 0);     // icon text not exists
            // TitleText already holds the new value here. An empty title gives the icon a left
            // margin of 10, otherwise 0.
            button.IconLabelCtl.Margin = button.TitleText.Length == 0 ? new Thickness(10, 0, 0, 0) : new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Property changed event
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void FontIconTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton button = (TmButton)bindable;
            button.IconLabelCtl.Text = newValue?.ToString() ?? string.Empty;
            // Spacing is 0 only when both the title and the icon are empty, and 10 in all other
            // cases. FontIcon already holds the new value.
            button.ButtonGridCtl.ColumnSpacing = string.IsNullOrEmpty(button.TitleCtl.Text) && string.IsNullOrEmpty(button.FontIcon) ? 0 : 10;
            // This always resets the icon to a left margin of 10, replacing any margin set in
            // TitleTextPropertyChanged. The final margins depend on which property changed last.
            button.IconLabelCtl.Margin = new Thickness(10, 0, 0, 0);
            // The title gets a right margin of 10 only when the icon is not whitespace and the
            // title is not empty. Otherwise it gets no margin.
            button.TitleCtl.Margin = !string.IsNullOrWhiteSpace(button.IconLabelCtl.Text) && !string.IsNullOrEmpty(button.TitleText) ?
                                        new Thickness(0, 0, 10, 0) : new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Property changed event
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void IsValidPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton control = (TmButton)bindable;

            bool newIsValidValue = (bool)newValue;
            // An invalid button is shown at opacity 0.2 but still receives taps, which the tap
            // handler rejects.
            control.ButtonBorderCtl.Opacity = newIsValidValue ? 1.0 : 0.2;
        }

        /// <summary>
        /// Tap event for button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (Command != null)
            {
                // Both conditions must hold. An invalid button is only dimmed, so its taps still
                // arrive here and are ignored.
                if (Command.CanExecute(CommandParameter) && IsValid)
                {
                    if (AddTapDelay)
                    {
                        // Taps within 2000 ms of the last accepted one are dropped, even though
                        // the control is re-enabled after 0.5 s. For example, with a tap accepted
                        // at 0 s, a tap at 1.2 s is ignored and one at 2.1 s runs.
                        if ((DateTime.Now - lastClickTime).TotalMilliseconds > 2000)
                        {
                            // The time is recorded before Execute, so a command that throws still
                            // starts a new 2000 ms window.
                            lastClickTime = DateTime.Now;
                            Command.Execute(CommandParameter);
                            // Disabling for 0.5 s gives visible feedback. Returning false from the
                            // timer callback makes it run once and not repeat.
                            IsEnabled = false;
                            Application.Current?.Dispatcher.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                            {
                                IsEnabled = true;
                                return false;
                            });
                        }
                    }
                    else
                    {
                        // Without the delay, every tap that passes the checks above executes, and
                        // the control is never disabled.
                        Command.Execute(CommandParameter);
                    }
                }
            }
        }

        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set { SetValue(ControlStyleProperty, value); }
        }

        private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton tmControl = (TmButton)bindable;
            // The style goes to the inner TmButtonCtl element, not to this ContentView.
            tmControl.TmButtonCtl.Style = (Style)newValue;
        }

        public Style BorderStyle
        {
            get => (Style)GetValue(BorderStyleProperty);
            set { SetValue(BorderStyleProperty, value); }
        }

        private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton tmControl = (TmButton)bindable;

            if (tmControl.ButtonBorderCtl != null)
            {
                tmControl.ButtonBorderCtl.Style = (Style)newValue;
            }
        }

        public Style TitleStyle
        {
            get => (Style)GetValue(TitleStyleProperty);
            set { SetValue(TitleStyleProperty, value); }
        }

        private static void TitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton tmControl = (TmButton)bindable;
            tmControl.TitleCtl.Style = (Style)newValue;
        }

        public Style IconFontStyle
        {
            get => (Style)GetValue(IconFontStyleProperty);
            set { SetValue(IconFontStyleProperty, value); }
        }

        private static void IconFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmButton tmControl = (TmButton)bindable;
            tmControl.IconLabelCtl.Style = (Style)newValue;
        }
        #endregion
    }
}
