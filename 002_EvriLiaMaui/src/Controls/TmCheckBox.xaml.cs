/*
 * Code-behind for a custom checkbox view whose look and behaviour are driven by bindable
 * properties. Each property's changed callback copies the new value onto a named child element
 * from the XAML, such as a style, a label's text or the box's colour and tick. Two tap handlers
 * are the only user-driven path. One tap flips IsChecked, which redraws the box through its
 * callback, and can run CheckBoxChangeCommand. The other tap can run ClickableLabelCommand. Each
 * command is throttled by its own timestamp field.
 */
using System.Runtime.CompilerServices;
using System;

namespace EvriLia.Maui.Controls;

public partial class TmCheckBox : ContentView
{

    public TmCheckBox()
    {
        InitializeComponent();
        // Backdating by a day makes the first label tap pass the 1500 ms check in
        // ClickableLabel_Tapped. lastClickCheckboxTime gets no such line; it keeps its default
        // DateTime.MinValue, which also lets the first checkbox tap through.
        lastClickTime = DateTime.Now.AddDays(-1);
    }

    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
            propertyName: nameof(ControlStyle),
            returnType: typeof(Style),
            declaringType: typeof(TmCheckBox),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ControlStylePropertyChanged,
            defaultValue: null);

    public static readonly BindableProperty GridStyleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(GridStyle),
            returnType: typeof(Style),
            declaringType: typeof(TmCheckBox),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: GridStylePropertyChanged,
            defaultValue: null
        );

    public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(BorderStyle),
            returnType: typeof(Style),
            declaringType: typeof(TmCheckBox),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: BorderStylePropertyChanged,
            defaultValue: null
        );

    public static readonly BindableProperty TitleStyleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(TitleStyle),
            returnType: typeof(Style),
            declaringType: typeof(TmCheckBox),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: TitleStylePropertyChanged,
            defaultValue: null
        );

    public static readonly BindableProperty IconFontStyleProperty = BindableProperty.CreateAttached
    (
        propertyName: nameof(IconFontStyle),
        returnType: typeof(Style),
        declaringType: typeof(TmCheckBox),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: IconFontStylePropertyChanged,
        defaultValue: null
    );

    public static readonly BindableProperty ClickableLabelCommandProperty = BindableProperty.Create
    (
        propertyName: nameof(ClickableLabelCommand),
        returnType: typeof(System.Windows.Input.ICommand),
        declaringType: typeof(TmCheckBox),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: null,
        defaultValue: null
    );

    /// <summary>
    /// The default is string.Empty, and a changed callback only runs when the value actually
    /// changes. Until a different title is set, the label's text and visibility are whatever the
    /// XAML gives them.
    /// </summary>
    public static BindableProperty ClickableTitleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(ClickableTitle),
            returnType: typeof(string),
            declaringType: typeof(ContentView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HandleClickableTitlePropertyChanged
        );

    public static BindableProperty IsCheckedProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(IsChecked),
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HandleIsCheckedPropertyChanged
        );

    public static readonly BindableProperty CheckBoxChangeCommandProperty = BindableProperty.Create
    (
        propertyName: nameof(CheckBoxChangeCommand),
        returnType: typeof(System.Windows.Input.ICommand),
        declaringType: typeof(TmCheckBox),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: null,
        defaultValue: null
    );

    /// <summary>
    /// This property and TitleStyle both write CtlCheckBoxTitle.Style, so whichever is set last
    /// decides that label's style.
    /// </summary>
    public static readonly BindableProperty CheckBoxTitleStyleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(CheckBoxTitleStyle),
            returnType: typeof(Style),
            declaringType: typeof(ContentView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HandleCheckBoxTitleStylePropertyChanged
        );

    public static BindableProperty CheckBoxTitleProperty = BindableProperty.CreateAttached
        (
            propertyName: nameof(CheckBoxTitle),
            returnType: typeof(string),
            declaringType: typeof(ContentView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HandleCheckBoxTitlePropertyChanged
        );

    /// <summary>
    /// Time of the last checkbox tap that reached the command check, used to throttle
    /// CheckBoxChangeCommand to one run per 500 ms gap.
    /// </summary>
    DateTime lastClickCheckboxTime;
    /// <summary>
    /// Time of the last clickable-label tap that reached the command check, used to throttle
    /// ClickableLabelCommand to one run per 1500 ms gap.
    /// </summary>
    DateTime lastClickTime;
    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }

    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        // The cast needs newValue to be a Style or null, so null clears the inner control's style.
        checkBox.TmCheckBoxCtl.Style = (Style)newValue;
    }

    public Style GridStyle
    {
        get => (Style)GetValue(GridStyleProperty);
        set => SetValue(GridStyleProperty, value);
    }

    private static void GridStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        if (checkBox.GridCtl != null)
        {
            checkBox.GridCtl.Style = (Style)newValue;
        }
    }

    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }

    private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        if (checkBox.BorderCtl != null)
        {
            checkBox.BorderCtl.Style = (Style)newValue;
        }
    }

    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }

    private static void TitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        // One style is applied to both the checkbox title and the clickable label, so they stay
        // alike unless CheckBoxTitleStyle later overrides the first.
        checkBox.CtlCheckBoxTitle.Style = (Style)newValue;
        checkBox.CtlClickableLabel.Style = (Style)newValue;
    }

    public Style IconFontStyle
    {
        get => (Style)GetValue(IconFontStyleProperty);
        set => SetValue(IconFontStyleProperty, value);
    }

    private static void IconFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        checkBox.ImgCheckBox.Style = (Style)newValue;
    }

    public System.Windows.Input.ICommand ClickableLabelCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(ClickableLabelCommandProperty);
        set => SetValue(ClickableLabelCommandProperty, value);
    }

    public string ClickableTitle
    {
        get => (string)GetValue(ClickableTitleProperty);
        set => SetValue(ClickableTitleProperty, value);
    }

    private static void HandleClickableTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        if (checkBox != null && newValue != null)
        {
            // The label's own Text is checked rather than newValue, so visibility follows what was
            // actually assigned. For example, "" hides the label and "Terms" shows it. A null
            // value skips the whole block, leaving the previous text in place.
            checkBox.CtlClickableLabel.Text = (string)newValue;
            if (String.IsNullOrEmpty(checkBox.CtlClickableLabel.Text))
            {
                checkBox.CtlClickableLabel.IsVisible = false;
            }
            else
            {
                checkBox.CtlClickableLabel.IsVisible = true;
            }
        }
    }
    private void ClickableLabel_Tapped(object sender, EventArgs e)
    {
        // Taps are ignored entirely when there is no command or CanExecute(null) is false. In that
        // case the timestamp is not touched either.
        if (ClickableLabelCommand != null && ClickableLabelCommand.CanExecute(null))
        {
            TimeSpan timeSpan = DateTime.Now - lastClickTime;

            // Trace for taps at 0 s, 1.0 s, 2.0 s and 3.6 s. The tap at 0 s runs the command. The
            // tap at 1.0 s is ignored but resets the clock. The tap at 2.0 s is also ignored,
            // since only 1.0 s has passed. The tap at 3.6 s runs, because 1.6 s have passed.
            // Steady tapping faster than 1.5 s therefore keeps the command from running.
            if (timeSpan.TotalMilliseconds > 1500.0)
            {
                ClickableLabelCommand.Execute(null);
                // The timer fires once after one second and sets IsEnabled to true. Returning
                // false from the callback stops it repeating.
                Application.Current.Dispatcher.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    this.IsEnabled = true;
                    return false;
                });
            }
            // The clock is reset on every tap that gets past the command check, whether or not the
            // command ran.
            lastClickTime = DateTime.Now;
        }
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    private static void HandleIsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        TimeSpan timeSpan = DateTime.Now - checkBox.lastClickCheckboxTime;
        // The box redraws on every change, whether made by a tap or a binding, so the colour and
        // tick always match IsChecked.
        if (checkBox != null && newValue != null)
        {
            if ((bool)newValue)
            {
                // Checked state shows the Primary500 background with the tick image visible;
                // unchecked shows white with the tick hidden.
                checkBox.BorderCtl.BackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.Primary500Color;
                checkBox.ImgCheckBox.IsVisible = true;
            }
            else
            {
                checkBox.BorderCtl.BackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.WhiteColor;
                checkBox.ImgCheckBox.IsVisible = false;
            }
        }
    }

    public System.Windows.Input.ICommand CheckBoxChangeCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(CheckBoxChangeCommandProperty);
        set => SetValue(CheckBoxChangeCommandProperty, value);
    }

    private void ActionClick_Tapped(object sender, EventArgs e)
    {
        // The state is flipped before lastClickCheckboxTime is updated, so
        // HandleIsCheckedPropertyChanged still measures against the previous tap. The redraw does
        // not depend on this timestamp, so it happens on every tap.
        IsChecked = !IsChecked;
        // The toggle above always happens. Only running the command depends on it existing, on
        // CanExecute and on the 500 ms gap. For example, a tap 300 ms after the previous one still
        // flips IsChecked but does not run the command.
        if (CheckBoxChangeCommand != null && CheckBoxChangeCommand.CanExecute(null))
        {
            TimeSpan timeSpan = DateTime.Now - lastClickCheckboxTime;
            // The comparison is against the previous tap that reached this check, whether that tap
            // ran the command or not. For example, taps at 0, 400 and 800 ms run the command only
            // at 0 ms.
            if (timeSpan.TotalMilliseconds > 500.0)
            {
                CheckBoxChangeCommand.Execute(null);
                // The timer works the same way as in ClickableLabel_Tapped: it sets IsEnabled to
                // true once, one second after the command runs.
                Application.Current.Dispatcher.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    this.IsEnabled = true;
                    return false;
                });
            }
            lastClickCheckboxTime = DateTime.Now;
        }
    }



    public Style CheckBoxTitleStyle
    {
        get => (Style)GetValue(CheckBoxTitleStyleProperty);
        set => SetValue(CheckBoxTitleStyleProperty, value);
    }

    private static void HandleCheckBoxTitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        // Only the checkbox title is restyled here, unlike TitleStylePropertyChanged, which also
        // restyles the clickable label.
        checkBox.CtlCheckBoxTitle.Style = (Style)newValue;
    }
    public string CheckBoxTitle
    {
        get => (string)GetValue(CheckBoxTitleProperty);
        set => SetValue(CheckBoxTitleProperty, value);
    }

    private static void HandleCheckBoxTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmCheckBox checkBox = (TmCheckBox)bindable;
        // Unlike ClickableTitle, an empty title does not hide the label; only its text changes.
        if (checkBox != null && newValue != null)
        {
            checkBox.CtlCheckBoxTitle.Text = (string)newValue;
        }
    }
}
