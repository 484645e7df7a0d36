/*
 * Renders a tappable list row that shows a switch and a text label inside a border. Two full
 * copies of that tree are built up front, one with the switch off and one with it on. The
 * IsSelected property swaps which copy is the view's Content. Every child is input transparent, so
 * a tap lands on the row's own recognizer. That recognizer runs the bound Command, with a 500 ms
 * debounce and a short disable. The tap never changes IsSelected itself; the command or the
 * binding source has to do that. The style properties each forward a Style to one inner part, and
 * Text is copied to both labels.
 */
namespace EvriLia.Maui.Controls;

using System;

public class TmListSwitchRowControl : ContentView
{
    /// <summary>
    /// The unselected and selected trees are built once in the constructor and kept for the
    /// control's lifetime. Selection only changes Content between them, so nothing is rebuilt and
    /// styles or text already applied to a tree stay on it.
    /// </summary>
    private readonly Border ctlUnselected;
    private readonly Switch ctlSwitchUnselected;
    private readonly Border ctlSelected;
    private readonly Switch ctlSwitchSelected;
    private readonly Label unselectedTextLabel;
    private readonly Label selectedTextLabel;

    /// <summary>
    /// This starts one day in the past so that the first tap always passes the 500 ms debounce
    /// check in the tap handler.
    /// </summary>
    DateTime lastClickTime = DateTime.Now.AddDays(-1);

    public TmListSwitchRowControl()
    {
        this.unselectedTextLabel = new Label()
        {
            InputTransparent = true
        };
        // This switch is display only. It is input transparent, so the user cannot flip it, and it
        // stays off because this tree is shown only for the unselected state.
        this.ctlSwitchUnselected = new Switch()
        {
            InputTransparent = true,
            IsToggled = false
        };        

        // work-around for InputTransparent bug (https://github.com/dotnet/maui/issues/23738)
        var grdUnselected = new Grid()
        {
            InputTransparent = true,
            ColumnDefinitions =
            {
                new ColumnDefinition{ Width = new GridLength(1.0, GridUnitType.Auto) },
                new ColumnDefinition{ Width = new GridLength(1.0, GridUnitType.Star) }
            }
        };

        // Column 0 sizes to the switch and the label fills the remaining width in the star column.
        grdUnselected.Add(ctlSwitchUnselected, 0, 0);
        grdUnselected.Add(unselectedTextLabel, 1, 0);

        this.ctlUnselected = new Border()
        {
            InputTransparent = true,
            Content = grdUnselected
        };

        this.selectedTextLabel = new Label()
        {
            InputTransparent = true
        };
        // This is the mirror of the unselected switch, fixed on, and shown only while IsSelected
        // is true.
        this.ctlSwitchSelected = new Switch()
        {
            InputTransparent = true,
            IsToggled = true,
            
        };

        // work-around for InputTransparent bug (https://github.com/dotnet/maui/issues/23738)
        var grdSelected = new Grid()
        {
            InputTransparent = true,
            ColumnDefinitions =
            {
                new ColumnDefinition{ Width = new GridLength(1.0, GridUnitType.Auto) },
                new ColumnDefinition{ Width = new GridLength(1.0, GridUnitType.Star) }
            }
        };

        grdSelected.Add(ctlSwitchSelected, 0, 0);
        grdSelected.Add(selectedTextLabel, 1, 0);

        this.ctlSelected = new Border()
        {
            InputTransparent = true,
            Content = grdSelected
        };

        // The unselected tree is assigned directly because IsSelected defaults to false. A
        // property's default value does not raise its changed callback, so without this line the
        // row would start with no content.
        this.Content = this.ctlUnselected;

        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += (s, e) =>
        {
            // The CanExecute check uses the same CommandParameter that Execute receives below.
            // When no command is bound, or the command declines, a tap does nothing and does not
            // reset the debounce time.
            if (this.Command == null || !this.Command.CanExecute(this.CommandParameter))
                return;

            // This check is a debounce measured from the last executed tap, not from the last tap.
            // For example, if a tap executes at t and another arrives at t+300 ms, then 300 <= 500
            // and the second tap is dropped. A tap at t+600 ms runs and restarts the window.
            if ((DateTime.Now - this.lastClickTime).TotalMilliseconds <= 500)
                return;

            this.lastClickTime = DateTime.Now;
            this.Command.Execute(this.CommandParameter);

            // The row is disabled right after executing, which also blocks taps that arrive
            // through the disabled state. The one-shot timer turns it back on after 0.5 s;
            // returning false from the callback stops the timer from repeating.
            this.IsEnabled = false;
            var diapatcher = Application.Current?.Dispatcher;
            if (diapatcher != null)
                diapatcher.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                {
                    this.IsEnabled = true;
                    return false;
                });
        };

        // The recognizer is attached to the ContentView itself, not to either tree, so it keeps
        // working when IsSelected swaps the Content.
        this.GestureRecognizers.Add(tapGestureRecognizer);
    }

    #region ControlStyle

    /// <summary>
    /// This style property uses OneWay as its default binding mode, so a binding with no mode set
    /// reads the value from the source and applies it to the control.
    /// </summary>
    public static readonly BindableProperty ControlStyleProperty =
        BindableProperty.Create(
            nameof(ControlStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ControlStylePropertyChanged);

    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }

    /// <summary>
    /// The incoming Style is applied to the row itself rather than to an inner part. A null value
    /// clears that style.
    /// </summary>
    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).Style = (Style)newValue;
    }
    #endregion

    #region UnselectedBorderStyle

    /// <summary>
    /// This property's default binding mode is OneWayToSource, and the same is true of the other
    /// inner-part style properties below. A binding that names no mode therefore writes this
    /// control's value to the source instead of reading it. To drive the style from a view model,
    /// the binding needs Mode set explicitly.
    /// </summary>
    public static readonly BindableProperty UnselectedBorderStyleProperty =
        BindableProperty.CreateAttached(
            nameof(UnselectedBorderStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: UnselectedBorderStylePropertyChanged);

    public Style UnselectedBorderStyle
    {
        get => (Style)GetValue(UnselectedBorderStyleProperty);
        set => SetValue(UnselectedBorderStyleProperty, value);
    }

    /// <summary>
    /// This styles only the unselected border. The selected border has its own property, so the two
    /// states can look different.
    /// </summary>
    private static void UnselectedBorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).ctlUnselected.Style = (Style)newValue;
    }
    #endregion

    #region UnselectedSwitchStyle

    public static readonly BindableProperty UnselectedSwitchStyleProperty =
        BindableProperty.CreateAttached(
            nameof(UnselectedSwitchStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: UnselectedSwitchStylePropertyChanged);

    public Style UnselectedSwitchStyle
    {
        get => (Style)GetValue(UnselectedSwitchStyleProperty);
        set => SetValue(UnselectedSwitchStyleProperty, value);
    }

    /// <summary>
    /// The style reaches the off switch only, and that switch is visible only while the row is
    /// unselected.
    /// </summary>
    private static void UnselectedSwitchStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).ctlSwitchUnselected.Style = (Style)newValue;
    }
    #endregion

    #region SelectedBorderStyle

    public static readonly BindableProperty SelectedBorderStyleProperty =
        BindableProperty.CreateAttached(
            nameof(SelectedBorderStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: SelectedBorderStylePropertyChanged);

    public Style SelectedBorderStyle
    {
        get => (Style)GetValue(SelectedBorderStyleProperty);
        set => SetValue(SelectedBorderStyleProperty, value);
    }

    /// <summary>
    /// This applies to the border that wraps the selected tree.
    /// </summary>
    private static void SelectedBorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).ctlSelected.Style = (Style)newValue;
    }
    #endregion

    #region SelectedSwitchStyle

    public static readonly BindableProperty SelectedSwitchStyleProperty =
        BindableProperty.CreateAttached(
            nameof(SelectedSwitchStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: SelectedSwitchStylePropertyChanged);

    public Style SelectedSwitchStyle
    {
        get => (Style)GetValue(SelectedSwitchStyleProperty);
        set => SetValue(SelectedSwitchStyleProperty, value);
    }

    /// <summary>
    /// The style reaches the on switch, which is shown only while IsSelected is true.
    /// </summary>
    private static void SelectedSwitchStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).ctlSwitchSelected.Style = (Style)newValue;
    }
    #endregion

    #region UnselectedTextStyle

    public static readonly BindableProperty UnselectedTextStyleProperty =
        BindableProperty.CreateAttached(
            nameof(UnselectedTextStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: UnselectedTextStylePropertyChanged);

    public Style UnselectedTextStyle
    {
        get => (Style)GetValue(UnselectedTextStyleProperty);
        set => SetValue(UnselectedTextStyleProperty, value);
    }

    /// <summary>
    /// The style goes only to the label in the unselected tree. The text is shared, but each label
    /// can be styled on its own.
    /// </summary>
    private static void UnselectedTextStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).unselectedTextLabel.Style = (Style)newValue;
    }
    #endregion

    #region SelectedTextStyle

    public static readonly BindableProperty SelectedTextStyleProperty =
        BindableProperty.CreateAttached(
            nameof(SelectedTextStyle),
            typeof(Style),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            validateValue: null,
            propertyChanged: SelectedTextStylePropertyChanged);

    public Style SelectedTextStyle
    {
        get => (Style)GetValue(SelectedTextStyleProperty);
        set => SetValue(SelectedTextStyleProperty, value);
    }

    /// <summary>
    /// This is the label style for the selected state, applied to the label in the selected tree.
    /// </summary>
    private static void SelectedTextStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmListSwitchRowControl)bindable).selectedTextLabel.Style = (Style)newValue;
    }
    #endregion

    #region Command
    /// <summary>
    /// No change callback is needed because the tap handler reads Command at tap time. A new
    /// binding value takes effect on the next tap.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            nameof(Command),
            typeof(System.Windows.Input.ICommand),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null);

    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    #endregion

    #region CommandParameter
    /// <summary>
    /// Like Command, this value is read only at tap time. It is passed to both CanExecute and
    /// Execute.
    /// </summary>
    public static BindableProperty CommandParameterProperty =
        BindableProperty.CreateAttached(
            nameof(CommandParameter),
            typeof(object),
            typeof(TmListSwitchRowControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null);

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
    #endregion

    #region IsSelected

    public static BindableProperty IsSelectedProperty =
        BindableProperty.Create(
            nameof(IsSelected),
            typeof(bool),
            typeof(TmListSwitchRowControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: IsSelectedPropertyChanged);

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    /// <summary>
    /// The callback picks the tree for the new value and makes it the Content. Setting the same
    /// value again raises no callback, so Content is only replaced on a real change.
    /// </summary>
    private static void IsSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmListSwitchRowControl)bindable;
        var val = (bool)newValue;
        ctl.Content = val ? ctl.ctlSelected : ctl.ctlUnselected;
    }
    #endregion

    #region Text
    public static BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(TmListSwitchRowControl),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: TextPropertyChanged);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Both labels get the same text, so swapping trees on selection never changes the visible
    /// wording. A null value is passed through to both labels unchanged.
    /// </summary>
    private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmListSwitchRowControl)bindable;
        var val = (string)newValue;
        ctl.selectedTextLabel.Text = val;
        ctl.unselectedTextLabel.Text = val;
    }

    #endregion

    #region ShowRadioCircle
    public static BindableProperty ShowRadioCircleProperty =
        BindableProperty.Create(
            nameof(ShowRadioCircle),
            typeof(bool),
            typeof(TmListSwitchRowControl),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ShowRadioCirclePropertyChanged);

    public bool ShowRadioCircle
    {
        get => (bool)GetValue(ShowRadioCircleProperty);
        set => SetValue(ShowRadioCircleProperty, value);
    }

    /// <summary>
    /// Both switches are updated together, so hiding the switch holds in either selection state and
    /// stays in effect after IsSelected swaps the trees.
    /// </summary>
    private static void ShowRadioCirclePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmListSwitchRowControl)bindable;
        ctl.ctlSwitchSelected.IsVisible = (bool)newValue;
        ctl.ctlSwitchUnselected.IsVisible = (bool)newValue;
    }

    #endregion
}
