/*
 * Builds a busy overlay from a border, a spinner and title and subtitle labels, and shows it only
 * while it is running. Each style property's change callback copies the assigned Style onto one
 * inner control. TitleText copies its text to the title label, and IsRunning switches both the
 * view's visibility and the inner spinner. The constructor also subscribes to two messages, so
 * other code can show, hide or update the overlay without a binding. The messages write the same
 * visibility and spinner state as IsRunning but never touch the property itself, so whichever one
 * writes last decides what is shown.
 */
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Controls;

public partial class TmActivitySpinner : ContentView
{
    #region BindableProperty
    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
        nameof(ControlStyleProperty),
        typeof(Style),
        typeof(TmActivitySpinner),
        default(Style),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: ControlStylePropertyChanged);

    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }
    /// <summary>
    /// The callback runs only when the value actually changes, and the cast passes null through, so
    /// clearing ControlStyle also clears the inner control's style.
    /// </summary>
    private static void ControlStylePropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;
        ctl.TmActivitySpinnerCtl.Style = (Style)newValue;
    }

    public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create(
        nameof(BorderStyle),
        typeof(Style),
        typeof(TmActivitySpinner),
        default(Style),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: BorderStylePropertyChanged);

    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }
    private static void BorderStylePropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;
        ctl.BorderCtl.Style = (Style)newValue;
    }

    public static readonly BindableProperty ActivityStyleProperty = BindableProperty.Create(
        nameof(ActivityStyle),
        typeof(Style),
        typeof(TmActivitySpinner),
        default(Style),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: ActivityStylePropertyChanged);

    public Style ActivityStyle
    {
        get => (Style)GetValue(ActivityStyleProperty);
        set => SetValue(ActivityStyleProperty, value);
    }
    private static void ActivityStylePropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;
        ctl.SpinnerCtl.Style = (Style)newValue;
    }

    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
        nameof(TitleText),
        typeof(string),
        typeof(TmActivitySpinner),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: TitleTextPropertyChanged);

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    private static void TitleTextPropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        // A null title is ignored, so the label keeps its previous text, while an empty string
        // does blank the label.
        if (newValue is null)
        {
            return;
        }
        var ctl = (TmActivitySpinner)bindable;
        ctl.TitleLabelCtl.Text = newValue.ToString() ?? string.Empty;
    }

    public static readonly BindableProperty TitleStyleProperty = BindableProperty.CreateAttached(
        nameof(TitleStyle),
        typeof(Style),
        typeof(TmActivitySpinner),
        default(Style),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: TitleStylePropertyChanged);

    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }

    private static void TitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;
        ctl.TitleLabelCtl.Style = (Style)newValue;
    }

    public static readonly BindableProperty SubTitleStyleProperty = BindableProperty.CreateAttached(
        nameof(SubTitleStyle),
        typeof(Style),
        typeof(TmActivitySpinner),
        default(Style),
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: SubTitleStylePropertyChanged);

    public Style SubTitleStyle
    {
        get => (Style)GetValue(SubTitleStyleProperty);
        set => SetValue(SubTitleStyleProperty, value);
    }

    private static void SubTitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;

        // The style is applied to the subtitle label only when that label reference is non-null;
        // otherwise the new value is stored on the property and the label is left unchanged.
        if (ctl.SubTitleLabelCtl is not null)
        {
            ctl.SubTitleLabelCtl.Style = (Style)newValue;
        }
    }

    /// <summary>
    /// The default is false, and setting false again raises no change, so the constructor has to
    /// hide the view itself.
    /// </summary>
    public static BindableProperty IsRunningProperty = BindableProperty.Create(
        nameof(IsRunning),
        typeof(bool),
        typeof(TmActivitySpinner),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: IsRunningPropertyChanged);

    public bool IsRunning
    {
        get => (bool)GetValue(IsRunningProperty);
        set => SetValue(IsRunningProperty, value);
    }
    private static void IsRunningPropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmActivitySpinner)bindable;
        var isRunning = (bool)newValue;
        // The whole view's visibility follows the running state, so setting false both stops the
        // animation and removes the overlay.
        ctl.IsVisible = isRunning;
        ctl.SpinnerCtl.IsRunning = isRunning;
    }
    #endregion
    public TmActivitySpinner()
    {
        InitializeComponent();

        // Starts hidden to match the IsRunning default of false; IsRunningPropertyChanged does not
        // run at construction, so this line sets the initial visibility.
        IsVisible = false;

        // Register messages
        WeakReferenceMessenger.Default.Register<TsActivitySpinnerMessage>(
            this,
            (_, m) =>
            {
                // Each show or hide message resets the title to the wait text and hides the
                // subtitle, so a status line sent earlier is lost and must be sent again. For
                // example, m.Value true shows the overlay and starts the spinner, and false hides
                // it and stops the spinner.
                TitleLabelCtl.Text = TmResources.Please_Wait;
                SubTitleLabelCtl.IsVisible = false;

                IsVisible = m.Value;
                SpinnerCtl.IsRunning = m.Value;
            });

        // The weak-reference messenger keeps only a weak reference to this recipient, so these
        // subscriptions alone do not keep the control alive.
        WeakReferenceMessenger.Default.Register<TsActivitySpinnerStatusMessage>(
        this,
        (_, m) =>
        {
            // A status message changes only the texts and the subtitle's visibility, not IsVisible
            // or the spinner, so it appears only if the overlay is already showing.
            SubTitleLabelCtl.IsVisible = true;

            TitleLabelCtl.Text = TmResources.Fetching;
            SubTitleLabelCtl.Text = m.Value;
        });
    }
}
