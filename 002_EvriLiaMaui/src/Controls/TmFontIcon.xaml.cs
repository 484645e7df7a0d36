using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using System.Windows.Input;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls
{
	public partial class TmFontIcon : ContentView
	{		
		#region Fields

		private DateTime lastClickTime;

		#endregion

		#region Constructors

		public TmFontIcon()
		{
			InitializeComponent();
			// Starting a day in the past makes the first tap always clear the 2000 ms window.
			this.lastClickTime = DateTime.Now.AddDays(-1);
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets or sets the Command property.
        /// </summary>
		public ICommand? Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

        /// <summary>
        /// Gets or sets the CommandParameter property.
        /// </summary>
		public object? CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

        /// <summary>
        /// Gets or sets the BackgroundFontImageColor property.
        /// </summary>
        public Color BackgroundFontImageColor
		{
			get => (Color)GetValue(BackgroundFontImageColorProperty);
			set => SetValue(BackgroundFontImageColorProperty, value);
		}

        /// <summary>
        /// Gets or sets the ForegroundFontImageColor property.
        /// </summary>
        public Color ForegroundFontImageColor
        {
			get => (Color)GetValue(ForegroundFontImageColorProperty);
			set => SetValue(ForegroundFontImageColorProperty, value);
		}

        /// <summary>
        /// Gets or sets the BackgroundFontImage property.
        /// </summary>
        public string? BackgroundFontImage
        {
			get => (string?)GetValue(BackgroundFontImageProperty);
			set => SetValue(BackgroundFontImageProperty, value);
		}

        /// <summary>
        /// Gets or sets the ForegroundFontImage property.
        /// </summary>
        public string? ForegroundFontImage
        {
			get => (string?)GetValue(ForegroundFontImageProperty);
			set => SetValue(ForegroundFontImageProperty, value);
		}

        /// <summary>
        /// Gets or sets the TurnOfClickDelay property.
        /// </summary>
        public bool TurnOfClickDelay
        {
            get => (bool)GetValue(TurnOfClickDelayProperty);
            set => SetValue(TurnOfClickDelayProperty, value);
        }

        private static void BackgroundFontImageColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iconIameTab = ((TmFontIcon)bindable);
            iconIameTab.BackgroundLabel.TextColor = (Color)newValue;
        }

        private static void HandleForegroundFontImageColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iconIameTab = ((TmFontIcon)bindable);
            iconIameTab.ForegroundLabel.TextColor = (Color)newValue;
        }

        private static void HandleBackgroundFontImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iconIameTab = ((TmFontIcon)bindable);
            // Unlike the foreground handler, a null value is passed straight through to the label
            // text.
            iconIameTab.BackgroundLabel.Text = ((string)newValue);
        }

        private static void HandleForegroundFontImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iconIameTab = ((TmFontIcon)bindable);
            // A null glyph becomes an empty string so the label is cleared rather than left
            // holding the old glyph.
            iconIameTab.ForegroundLabel.Text = newValue?.ToString() ?? string.Empty;
        }

		#endregion

		#region Methods

        /// <summary>
        /// Handles the Tapped event of the GridContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GridContainer_Tapped(object? sender, EventArgs e)
		{
			Color currentColor;

            // A null command or one whose CanExecute is false ignores the tap and leaves the
            // timestamp unchanged.
            if (Command != null && Command.CanExecute(CommandParameter))
			{
                // A tap runs the command only when more than 2000 ms have passed since the last
                // accepted-or-rejected tap, unless TurnOfClickDelay is set.
                if ((DateTime.Now - lastClickTime).TotalMilliseconds > 2000 || TurnOfClickDelay == true)
                {
					Command.Execute(CommandParameter);

					// The current colour is captured before greying so the timer can restore it
					// afterwards.
					currentColor = this.BackgroundLabel.TextColor;
                    this.BackgroundLabel.TextColor = AppColors.Gray200Color;
					this.IsEnabled = false;

                    // The control stays greyed and disabled for 0.1 s with TurnOfClickDelay,
                    // otherwise 0.5 s; returning false makes the timer fire once.
                    Application.Current?.Dispatcher.StartTimer(TurnOfClickDelay == true ? TimeSpan.FromSeconds(0.1) : TimeSpan.FromSeconds(0.5), () =>
                    {
                        this.BackgroundLabel.TextColor = currentColor;
                        this.IsEnabled = true;
                        return false;
                    });
                }

				// The timestamp updates on every tap the command could run, including ones held
				// off, so repeated tapping keeps pushing the 2000 ms window forward.
				lastClickTime = DateTime.Now;
			}
		}

		#endregion
	}

    public partial class TmFontIcon // DependencyProperty
    {
        #region Binding properties

        /// <summary>
        /// The the control style property.
        /// </summary>
        public static readonly BindableProperty ControlStyleProperty =
            BindableProperty.Create(nameof(ControlStyle), typeof(Style), typeof(TmFontIcon), null, BindingMode.OneWay, null,
                propertyChanged: ControlStylePropertyChanged);

        /// <summary>
        /// Gets or sets the control style.
        /// </summary>
        public Style? ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }

        /// <summary>
        /// Handles the changed event of the ControlStyle property.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((TmFontIcon)bindable).TmFontIconCtl.Style = (Style)newValue;

        public static readonly BindableProperty BackgroundIconStyleProperty =
            BindableProperty.CreateAttached("BackgroundIconStyle", typeof(Style), typeof(TmFontIcon), null, BindingMode.TwoWay,
                propertyChanged: BackgroundIconStylePropertyChanged);

        public Style? BackgroundIconStyle
        {
            get => (Style)GetValue(BackgroundIconStyleProperty);
            set
            {
                // SetValue is skipped when the same style instance is assigned again, so the
                // change handler does not reapply it.
                if (BackgroundIconStyle != value)
                {
                    SetValue(BackgroundIconStyleProperty, value);
                }
            }
        }

        /// <summary>
        /// Handles the changed event of the BackgroundIconStyle property.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void BackgroundIconStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((TmFontIcon)bindable).BackgroundLabel.Style = (Style)newValue;

        public static readonly BindableProperty ForegroundIconStyleProperty =
            BindableProperty.CreateAttached("ForegroundIconStyle", typeof(Style), typeof(TmFontIcon), null, BindingMode.TwoWay,
                propertyChanged: ForegroundIconStylePropertyChanged);

        public Style? ForegroundIconStyle
        {
            get => (Style)GetValue(ForegroundIconStyleProperty);
            set
            {
                // SetValue is skipped when the same style instance is assigned again, so the
                // change handler does not reapply it.
                if (ForegroundIconStyle != value)
                {
                    SetValue(ForegroundIconStyleProperty, value);
                }
            }
        }

        /// <summary>
        /// Handles the changed event of the ForegroundIconStyle property.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void ForegroundIconStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((TmFontIcon)bindable).ForegroundLabel.Style = (Style)newValue;
        #endregion

        #region Dependency properties

        /// <summary>
        /// The the command property.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TmFontIcon), null, BindingMode.TwoWay);

        /// <summary>
		/// The the command parameter property.
		/// </summary>
		public static BindableProperty CommandParameterProperty =
			BindableProperty.CreateAttached(nameof(CommandParameter), typeof(object), typeof(TmFontIcon), null, BindingMode.TwoWay);

		/// <summary>
		/// The the background font image color property.
		/// </summary>
		public static BindableProperty BackgroundFontImageColorProperty =
			BindableProperty.Create(nameof(BackgroundFontImageColor), typeof(Color), typeof(ContentView), Colors.Transparent, BindingMode.OneWay, null, BackgroundFontImageColorPropertyChanged);

		/// <summary>
		/// The the foreground font image color property.
		/// </summary>
		public static BindableProperty ForegroundFontImageColorProperty =
			BindableProperty.Create(nameof(ForegroundFontImageColor), typeof(Color), typeof(ContentView), Colors.Transparent, BindingMode.OneWay, null, HandleForegroundFontImageColorPropertyChanged);

		/// <summary>
		/// The the background font image property.
		/// </summary>
		public static BindableProperty BackgroundFontImageProperty =
			BindableProperty.CreateAttached(nameof(BackgroundFontImage), typeof(string), typeof(ContentView), "", BindingMode.OneTime, null, HandleBackgroundFontImagePropertyChanged);

		/// <summary>
		/// The the foreground font image property.
		/// </summary>
		public static BindableProperty ForegroundFontImageProperty =
			BindableProperty.CreateAttached(nameof(ForegroundFontImage), typeof(string), typeof(ContentView), "", BindingMode.OneTime, null, HandleForegroundFontImagePropertyChanged);

		/// <summary>
		/// The the turn of click delay property.
		/// </summary>
		public static BindableProperty TurnOfClickDelayProperty =
			BindableProperty.CreateAttached(nameof(TurnOfClickDelay), typeof(bool), typeof(ContentView), false, BindingMode.OneTime);

		#endregion

	}
}
