using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TmDatePicker : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
        nameof(ControlStyle), 
        typeof(Style), typeof(TmDatePicker), null, BindingMode.OneWayToSource, propertyChanged: ControlStylePropertyChanged);

    public static readonly BindableProperty ImgErrorNotifyStyleProperty = BindableProperty.CreateAttached(
        nameof(ImgErrorNotifyStyle),
        typeof(Style),
        typeof(TmDatePicker),
        null, BindingMode.OneWayToSource, propertyChanged: ImgErrorNotifyStylePropertyChanged);

    public static readonly BindableProperty ImgOkNotifyStyleProperty = BindableProperty.CreateAttached(
        nameof(ImgOkNotifyStyle),
        typeof(Style),
        typeof(TmDatePicker),
        null, BindingMode.OneWayToSource, propertyChanged: ImgOkNotifyStylePropertyChanged);

    public static readonly BindableProperty ImgCalendarStyleProperty = BindableProperty.CreateAttached(
        nameof(ImgCalendarStyle),
        typeof(Style),
        typeof(TmDatePicker),
        null, BindingMode.OneWayToSource, propertyChanged: ImgCalendarStylePropertyChanged);

    public static readonly BindableProperty ErrorLabelStyleProperty = BindableProperty.CreateAttached(
        nameof(ErrorLabelStyle),
        typeof(Style),
        typeof(TmDatePicker),
        null, BindingMode.OneWayToSource, propertyChanged: ErrorLabelStylePropertyChanged);

    public static readonly BindableProperty TitleLabelStyleProperty = BindableProperty.CreateAttached(
            nameof(TitleLabelStyle), typeof(Style), typeof(TmDatePicker), null, propertyChanged: TitleLabelStylePropertyChanged);

    public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached(
            nameof(BorderStyle), typeof(Style), typeof(TmDatePicker), null, BindingMode.OneWayToSource, propertyChanged: BorderStylePropertyChanged);

    public static readonly BindableProperty IconFontStyleProperty = BindableProperty.CreateAttached(nameof(IconFontStyle),
        typeof(Style), typeof(TmDatePicker), null, BindingMode.OneWayToSource, propertyChanged: IconFontStylePropertyChanged);

    public static readonly BindableProperty DateEntryStyleProperty = BindableProperty.Create(nameof(DateEntryStyle),
            typeof(Style), typeof(TmDatePicker), propertyChanged: DateEntryStylePropertyChanged);

    // Command BindableProperty
    public static readonly BindableProperty DateChangeCommandProperty =
            BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof(ICommand),
            declaringType: typeof(TmDatePicker),
            defaultValue: default(ICommand));


    public static BindableProperty EntryTitleProperty = BindableProperty.CreateAttached(
        nameof(EntryTitle), typeof(string),
        typeof(ContentView), string.Empty, BindingMode.OneWay, propertyChanged: HandleEntryTitlePropertyChanged);

    public static BindableProperty EntryTitleIsVisibleProperty = BindableProperty.CreateAttached(
        nameof(EntryTitleIsVisible), typeof(bool), typeof(ContentView), true, BindingMode.OneWayToSource,
        propertyChanged: HandleEntryTitleIsVisiblePropertyChanged);


    /// <summary>
    /// DateTime.Now is read once, when the static field is initialised, so every instance shares
    /// that moment as its default. The default is not copied into the inner picker, since no change
    /// is raised for it.
    /// </summary>
    public static BindableProperty DateProperty = BindableProperty.CreateAttached(
        nameof(Date), typeof(DateTime), typeof(ContentView), DateTime.Now, BindingMode.TwoWay,
        propertyChanged: HandleDatePropertyChanged);

    public static BindableProperty MaximumDateProperty = BindableProperty.CreateAttached(
        nameof(MaximumDate), typeof(DateTime), typeof(ContentView), DateTime.MaxValue, BindingMode.TwoWay,
        propertyChanged: HandleMaximumDatePropertyChanged);
    
    public static BindableProperty MinimumDateProperty = BindableProperty.CreateAttached(
        nameof(MinimumDate), typeof(DateTime), typeof(ContentView), DateTime.MinValue, BindingMode.TwoWay,
        propertyChanged: HandleMinimumDatePropertyChanged);
    
    public static BindableProperty CtlAutomationIdProperty = BindableProperty.CreateAttached(
        nameof(CtlAutomationId), typeof(string), typeof(ContentView), string.Empty, BindingMode.OneWayToSource,
        propertyChanged: TmDatePicker.HandleCtlAutomationIdPropertyChanged);

    public static BindableProperty FontSizeHardProperty = BindableProperty.CreateAttached(
        nameof(FontSizeHard), typeof(double), typeof(ContentView), 14d, propertyChanged: TmDatePicker.HandleFontSizeHardPropertyChanged);

    public static BindableProperty EntryErrorTextProperty = BindableProperty.CreateAttached(
        nameof(EntryErrorText), typeof(string), typeof(ContentView), string.Empty, BindingMode.OneWay,
        propertyChanged: HandleEntryErrorTextPropertyChanged);

    public static BindableProperty ShowValidationMessagesProperty = BindableProperty.Create(
        nameof(ShowValidationMessages), typeof(bool), typeof(ContentView), false, BindingMode.OneWay,
        propertyChanged: HandleShowValidationMessagesPropertyChanged);

    public static BindableProperty HasFocusProperty = BindableProperty.CreateAttached(
        nameof(HasFocusProperty),
        typeof(bool),
        typeof(ContentView),
        false, BindingMode.OneWayToSource, propertyChanged: HandleHasFocusPropertyChanged);

    #endregion

    /// <summary>
    /// This is not readonly because BorderStylePropertyChanged replaces it with the stroke of each
    /// new border style.
    /// </summary>
    Brush borderColorFocused = AppColors.Primary500Color;
    /// <summary>
    /// The unfocused stroke stays this gray whatever BorderStyle sets.
    /// </summary>
    readonly Brush borderColorUnFocused = AppColors.Gray300Color;

    public TmDatePicker()
    {
        InitializeComponent();
    }

    public ICommand DateChangeCommand
    {
        get => (ICommand)GetValue(DateChangeCommandProperty);
        set => SetValue(DateChangeCommandProperty, value);
    }

    /// <summary>
    /// The setters in this class compare first and call SetValue only when the value differs.
    /// </summary>
    public string CtlAutomationId
    {
        get => (string)GetValue(CtlAutomationIdProperty);
        set
        { 
            if (CtlAutomationId != value)
            {
                SetValue(CtlAutomationIdProperty, value);
            }
        }
    }

    public double FontSizeHard
    {
        get => (double)GetValue(FontSizeHardProperty);
        set
        { 
            if (FontSizeHard != value)
            {
                SetValue(FontSizeHardProperty, value);
            }
        }
    }

    public DateTime MinimumDate
    {
        get => (DateTime)GetValue(MinimumDateProperty);
        set => SetValue(MinimumDateProperty, value);
    }

    public DateTime MaximumDate
    {
        get => (DateTime)GetValue(MaximumDateProperty);
        set => SetValue(MaximumDateProperty, value);
    }
    public DateTime Date
    {
        get => (DateTime)GetValue(DateProperty);
        set => SetValue(DateProperty, value);
    }

    public string EntryTitle
    {
        get => (string)GetValue(EntryTitleProperty);
        set
        {
            if (EntryTitle != value)
            {
                SetValue(EntryTitleProperty, value);
            }
        }
    }

    public bool EntryTitleIsVisible
    {
        get => (bool)GetValue(EntryTitleIsVisibleProperty);
        set
        {
            if (EntryTitleIsVisible != value)
            {
                SetValue(EntryTitleIsVisibleProperty, value);
            }
        }
    }
    
    public string EntryErrorText
    {
        get => (string)GetValue(EntryErrorTextProperty);
        set
        {
            if (EntryErrorText != value)
            {
                SetValue(EntryErrorTextProperty, value);
            }
        }
    }
    public bool ShowValidationMessages
    {
        get => (bool)GetValue(ShowValidationMessagesProperty);
        set
        {
            if (ShowValidationMessages != value)
            {
                SetValue(ShowValidationMessagesProperty, value);
            }
        }
    }

    /// <summary>
    /// The command runs with a null parameter and only when CanExecute allows it. A null command
    /// throws.
    /// </summary>
    public static void Execute(ICommand command)
    {
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }

    /// <summary>
    /// Turning messages off hides every marker and the error label at once. Turning them on shows
    /// nothing by itself.
    /// </summary>
    static void HandleShowValidationMessagesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            if ((bool)newValue == false)
            {
                tmDatePicker.EntryErrorLabel.HeightRequest = 0;
                tmDatePicker.EntryErrorLabel.IsVisible = false;
                tmDatePicker.ImgOkNotify.IsVisible = false;
                tmDatePicker.ImgErrorNotify.IsVisible = false;
            }
        }

    static void HandleFontSizeHardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // Only the inner picker takes this size. The title and error labels keep their own
            // styles.
            tmDatePicker.DatePicker.FontSize = (double)newValue;
        }

    static void HandleCtlAutomationIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // The id goes on the inner DatePicker, so UI automation finds the native picker and
            // not the wrapper.
            tmDatePicker.DatePicker.AutomationId = (string)newValue;
        }

    static void HandleMaximumDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // DateTime.MinValue counts as unset here, and the picker keeps its current maximum.
            if ((DateTime)newValue != DateTime.MinValue)
                tmDatePicker.DatePicker.MaximumDate = (DateTime)newValue;
        }

    static void HandleMinimumDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // The minimum is passed through as it comes, including DateTime.MinValue.
            tmDatePicker.DatePicker.MinimumDate = (DateTime)newValue;
        }

    static void HandleDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.DatePicker.Date = (DateTime)newValue;
        }

    static void HandleEntryTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.EntryTitleLabel.Text = (string)newValue;
        }

    static void HandleEntryTitleIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.EntryTitleLabel.IsVisible = (bool)newValue;
        }

    static void HandleEntryErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.EntryErrorLabel.Text = (string)newValue;
        }
    /// <summary>
    /// There are three display states. When messages are off, all feedback is hidden. When the
    /// error text is empty, only the OK marker shows. Otherwise the error label and the error
    /// marker show.
    /// </summary>
    private void ShowErrorText()
    {
            if (ShowValidationMessages == false)
            {
                EntryErrorLabel.HeightRequest = 0;
                EntryErrorLabel.IsVisible = false;
                ImgOkNotify.IsVisible = false;
                ImgErrorNotify.IsVisible = false;
                return;
            }

            // The label text is checked, not EntryErrorText. The two agree because
            // HandleEntryErrorTextPropertyChanged copies one into the other.
            if (string.IsNullOrEmpty(EntryErrorLabel.Text))
            {
                EntryErrorLabel.HeightRequest = 0;
                EntryErrorLabel.IsVisible = false;
                ImgOkNotify.IsVisible = true;
                ImgErrorNotify.IsVisible = false;
            }
            else
            {
                // -1 clears the height request so the wrapped error text sizes itself. The 0 used
                // elsewhere collapses the Auto row under the border.
                EntryErrorLabel.HeightRequest = -1;
                EntryErrorLabel.IsVisible = true;
                ImgOkNotify.IsVisible = false;
                ImgErrorNotify.IsVisible = true;
            }
        }

    private void ActionFocus_Tapped(object sender, EventArgs e)
    {
        // When the picker already has focus, it is unfocused first, so a tap still goes through a
        // fresh focus change instead of a focus request on a focused view.
        if (DatePicker.IsFocused)
        {
            DatePicker.Unfocus();
        }
        DatePicker.Focus();
    }

    private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Date is written back before the command runs, so a command reading the bound value sees
        // the new date. The Date change handler then sets the picker to the same value, which is
        // equal and raises no further change.
        Date = DatePicker.Date.Value;
        // The command gets a null parameter and is skipped when unbound or when CanExecute returns
        // false.
        if (DateChangeCommand != null && DateChangeCommand.CanExecute(null))
        {
            DateChangeCommand.Execute(null);
        }
    }

    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set { SetValue(ControlStyleProperty, value); }
    }

    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            // TmDatePickerCtl is the x:Name of this ContentView itself, so ControlStyle styles the
            // whole control and not an inner part.
            var tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.TmDatePickerCtl.Style = (Style)newValue;
        }

    public Style TitleLabelStyle
    {
        get => (Style)GetValue(TitleLabelStyleProperty);
        set
        {
            if (TitleLabelStyle != value)
            {
                SetValue(TitleLabelStyleProperty, value);
            }
        }
    }

    private static void TitleLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;


            tmDatePicker.EntryTitleLabel.Style = (Style)newValue;
        }

    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set { SetValue(BorderStyleProperty, value); }
    }

    private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmControl = (TmDatePicker)bindable;
            if (tmControl.DatePickerBorderCtl != null)
            {
                tmControl.DatePickerBorderCtl.Style = (Style)newValue;
                // The style is applied before Stroke is read, so the style's stroke becomes the
                // focused colour, falling back to Primary500 when the style sets none. The stroke
                // is then overwritten with the unfocused gray, so the style's colour shows only
                // while the picker has focus. Reversing these steps would keep the old focused
                // colour.
                tmControl.borderColorFocused = tmControl.DatePickerBorderCtl.Stroke != null
                    ? tmControl.DatePickerBorderCtl.Stroke
                    : AppColors.Primary500Color;
                tmControl.DatePickerBorderCtl.Stroke = tmControl.borderColorUnFocused;
            }
        }

    public Style IconFontStyle
    {
        get => (Style) GetValue(IconFontStyleProperty);
        set => SetValue(IconFontStyleProperty, value);
    }

    private static void IconFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // IconLabelCtl is the leading label in column 0 and takes no input, so taps fall
            // through to the grid's tap handler.
            tmDatePicker.IconLabelCtl.Style = (Style)newValue; 
        }

    public Style DateEntryStyle
    {
        get => (Style)GetValue(DateEntryStyleProperty);
        set => SetValue(DateEntryStyleProperty, value);
    }

    private static void DateEntryStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            tmDatePicker.DatePicker.Style = (Style) newValue; 
        }

    private void DatePicker_OnFocused(object sender, FocusEventArgs e)
    {
        // The focused stroke may come from the current BorderStyle, see
        // BorderStylePropertyChanged.
        DatePickerBorderCtl.Stroke = borderColorFocused;
    }

    private void DatePicker_OnUnfocused(object sender, FocusEventArgs e)
    {
        DatePickerBorderCtl.Stroke = borderColorUnFocused;
    }

    static void ImgErrorNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmControl = (TmDatePicker)bindable;
            tmControl.ImgErrorNotify.Style = (Style)newValue;
        }
    public Style ImgErrorNotifyStyle
    {
        get
        {
            return (Style)GetValue(ImgErrorNotifyStyleProperty);
        }
        set
        {
            if (ImgErrorNotifyStyle != value)
            {
                SetValue(ImgErrorNotifyStyleProperty, value);
            }
        }
    }

    static void ImgOkNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmControl = (TmDatePicker)bindable;
            tmControl.ImgOkNotify.Style = (Style)newValue;
        }
    public Style ImgOkNotifyStyle
    {
        get
        {
            return (Style)GetValue(ImgOkNotifyStyleProperty);
        }
        set
        {
            if (ImgOkNotifyStyle != value)
            {
                SetValue(ImgOkNotifyStyleProperty, value);
            }
        }
    }

    static void ImgCalendarStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmControl = (TmDatePicker)bindable;
            // ImgDown is the trailing glyph in column 3. The leading icon label is styled by
            // IconFontStyle instead.
            tmControl.ImgDown.Style = (Style)newValue;
        }
    public Style ImgCalendarStyle
    {
        get
        {
            return (Style)GetValue(ImgCalendarStyleProperty);
        }
        set
        {
            if (ImgCalendarStyle != value)
            {
                SetValue(ImgCalendarStyleProperty, value);
            }
        }
    }

    static void ErrorLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmControl = (TmDatePicker)bindable;
            tmControl.EntryErrorLabel.Style = (Style)newValue;
        }
    public Style ErrorLabelStyle
    {
        get
        {
            return (Style)GetValue(ErrorLabelStyleProperty);
        }
        set
        {
            if (ErrorLabelStyle != value)
            {
                SetValue(ErrorLabelStyleProperty, value);
            }
        }
    }

    public bool HasFocus
    {
        get
        {
            return (bool)GetValue(HasFocusProperty);
        }
        set
        {
            if (HasFocus != value)
            {
                SetValue(HasFocusProperty, value);
            }
        }
    }

    static void HandleHasFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
            TmDatePicker tmDatePicker = (TmDatePicker)bindable;
            // Only true does anything here. Setting false does not close or unfocus the picker.
            if ((bool)newValue == true)
            {
                // The Handler is null until the picker is attached to a native view, and then the
                // request does nothing. On Android, clicking the native view uses the platform's
                // own click handling to open the picker.
                if (tmDatePicker.DatePicker.Handler is Microsoft.Maui.Handlers.IDatePickerHandler datePickerHandler)
                {
#if ANDROID
                    var nativeView = datePickerHandler.PlatformView as Android.Views.View;
                    nativeView?.PerformClick();
#endif
                }
            }
        }
}
