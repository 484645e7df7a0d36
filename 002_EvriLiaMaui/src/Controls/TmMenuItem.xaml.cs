/*
 * A menu-row view that passes its bindable properties on to its named child controls and turns
 * taps into command calls. Each Style property's change callback assigns the new style directly to
 * one child. Each text property copies its string into a matching label. Boolean properties toggle
 * a child's visibility or the grid's opacity. A tap runs Command only when the command exists,
 * accepts CommandParameter and IsValid is true. With AddTapDelay, lastClickTime throttles repeat
 * taps and the view is briefly disabled after each run.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Dispatching;
using System;
using System.Windows.Input;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls;

public partial class TmMenuItem : ContentView
{
    /// <summary>
    /// Time of the last tap that actually ran the command under AddTapDelay. It starts at
    /// DateTime.MinValue, so the first tap always passes the two-second check.
    /// </summary>
    private DateTime lastClickTime;

    public TmMenuItem()
    {
        InitializeComponent();
    }

    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }

    public static readonly BindableProperty ControlStyleProperty =
              BindableProperty.Create("ControlStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, ControlStylePropertyChanged);

    /// <summary>
    /// Runs only when the value changes and assigns the style to MenuItemCtl with no null check on
    /// the child, so setting a null style clears it.
    /// </summary>
    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).MenuItemCtl.Style = (Style)newValue;
    }

    public Style GridStyle
    {
        get => (Style)GetValue(GridStyleProperty);
        set => SetValue(GridStyleProperty, value);
    }

    public static readonly BindableProperty GridStyleProperty =
              BindableProperty.CreateAttached("GridStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, GridStylePropertyChanged);

    /// <summary>
    /// Like the other style callbacks, but it skips the assignment while GridCtl is null rather
    /// than dereferencing it.
    /// </summary>
    private static void GridStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl.GridCtl != null)
        {
            ctl.GridCtl.Style = (Style)newValue;
        }
    }

    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }

    public static readonly BindableProperty BorderStyleProperty =
              BindableProperty.CreateAttached("BorderStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, BorderStylePropertyChanged);

    /// <summary>
    /// Assigns the style to BorderCtl only when that child exists. Otherwise the value stays stored
    /// on the property but is not applied.
    /// </summary>
    private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl.BorderCtl != null)
        {
            ctl.BorderCtl.Style = (Style)newValue;
        }
    }

    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }

    public static readonly BindableProperty TitleStyleProperty =
              BindableProperty.CreateAttached("TitleStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, TitleStylePropertyChanged);

    /// <summary>
    /// Passes the style straight to TitleCtl. Unlike the grid and border callbacks, it does not
    /// check the child for null.
    /// </summary>
    private static void TitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).TitleCtl.Style = (Style)newValue;
    }


    public Style FontIconStyle
    {
        get => (Style)GetValue(FontIconStyleProperty);
        set => SetValue(FontIconStyleProperty, value);
    }

    public static readonly BindableProperty FontIconStyleProperty =
              BindableProperty.CreateAttached("FontIconStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, FontIconStylePropertyChanged);

    /// <summary>
    /// Applies the style to the label that shows FontIcon's text, so icon glyph and icon styling
    /// land on the same child.
    /// </summary>
    private static void FontIconStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).FontIconCtl.Style = (Style)newValue;
    }

    public Style NavigateIconStyle
    {
        get => (Style)GetValue(NavigateIconStyleProperty);
        set => SetValue(NavigateIconStyleProperty, value);
    }

    public static readonly BindableProperty NavigateIconStyleProperty =
              BindableProperty.CreateAttached("NavigateIconStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, NavigateIconStylePropertyChanged);

    /// <summary>
    /// Styles NavigateIconLabelCtl, the same label whose text NavigateIconTextPropertyChanged sets.
    /// </summary>
    private static void NavigateIconStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).NavigateIconLabelCtl.Style = (Style)newValue;
    }

    public Style SeperatorLineTopStyle
    {
        get => (Style)GetValue(SeperatorLineTopStyleProperty);
        set => SetValue(SeperatorLineTopStyleProperty, value);
    }

    public static readonly BindableProperty SeperatorLineTopStyleProperty =
              BindableProperty.CreateAttached("SeperatorLineTopStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, SeperatorLineTopStylePropertyChanged);

    /// <summary>
    /// Guards against a null SeperatorLineTopCtl before styling it. Visibility of the same line is
    /// handled separately by ShowSeperatorLineTopPropertyChanged.
    /// </summary>
    private static void SeperatorLineTopStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl.SeperatorLineTopCtl != null)
        {
            ctl.SeperatorLineTopCtl.Style = (Style)newValue;
        }
    }


    public Style SeperatorLineBottomStyle
    {
        get => (Style)GetValue(SeperatorLineBottomStyleProperty);
        set => SetValue(SeperatorLineBottomStyleProperty, value);
    }

    public static readonly BindableProperty SeperatorLineBottomStyleProperty =
              BindableProperty.CreateAttached("SeperatorLineBottomStyle", typeof(Style),
              typeof(TmMenuItem), null, BindingMode.OneWayToSource, null, SeperatorLineBottomStylePropertyChanged);

    /// <summary>
    /// Targets SeperatorLineBottomClt, the bottom line whose IsVisible
    /// ShowSeperatorLineBottomPropertyChanged toggles.
    /// </summary>
    private static void SeperatorLineBottomStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl.SeperatorLineBottomClt != null)
        {
            ctl.SeperatorLineBottomClt.Style = (Style)newValue;
        }
    }


    /// <summary>
    /// The three text properties default to an empty string. Their callbacks fire only when a new
    /// value differs, so the labels are not written to at construction.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty =
              BindableProperty.Create("TitleText", typeof(string),
              typeof(TmMenuItem), "", BindingMode.TwoWay, null, TitleTextPropertyChanged);

    public static readonly BindableProperty FontIconProperty =
              BindableProperty.Create("FontIcon", typeof(string),
              typeof(TmMenuItem), "", BindingMode.TwoWay, null, FontIconTextPropertyChanged);
    
    public static readonly BindableProperty NavigateIconTextProperty =
              BindableProperty.Create("NavigateIcon", typeof(string),
              typeof(TmMenuItem), "", BindingMode.TwoWay, null, NavigateIconTextPropertyChanged);

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    public string FontIcon
    {
        get => (string)GetValue(FontIconProperty);
        set => SetValue(FontIconProperty, value);
    }

    public string NavigateIcon
    {
        get => (string)GetValue(NavigateIconTextProperty);
        set => SetValue(NavigateIconTextProperty, value);
    }

    /// <summary>
    /// Converts the new value with ToString, so a null TitleText leaves TitleCtl.Text null rather
    /// than empty.
    /// </summary>
    private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).TitleCtl.Text = newValue?.ToString();
    }

    private static void FontIconTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).FontIconCtl.Text = newValue?.ToString();
    }
    private static void NavigateIconTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmMenuItem)bindable).NavigateIconLabelCtl.Text = newValue?.ToString();
    }

    /// <summary>
    /// Registered with a themed default color. The callback only runs on a change, so BorderCtl
    /// gets a color from this property only once a different value is set.
    /// </summary>
    public static BindableProperty BorderBackgroundColorProperty =
     BindableProperty.Create("BorderBackgroundColor", typeof(Color), typeof(ContentView),
         AppColors.Primary400Color, BindingMode.OneWay, propertyChanged: BorderBackgroundColorPropertyChanged);

    public Color BorderBackgroundColor
    {
        get => (Color)GetValue(BorderBackgroundColorProperty);
        set => SetValue(BorderBackgroundColorProperty, value);
    }

    /// <summary>
    /// A null new value is ignored, so BorderCtl keeps whatever background it last had instead of
    /// being cleared.
    /// </summary>
    private static void BorderBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl != null && newValue != null)
        {
            ctl.BorderCtl.BackgroundColor = (Color)newValue;
        }    
    }

    public static BindableProperty ShowFrameBorderProperty =
     BindableProperty.Create("ShowFrameBorder", typeof(bool), typeof(ContentView),
         true, BindingMode.OneWayToSource, propertyChanged: ShowFrameBorderPropertyChanged);

    public bool ShowFrameBorder
    {
        get => (bool)GetValue(ShowFrameBorderProperty);
        set => SetValue(ShowFrameBorderProperty, value);
    }

    private static void ShowFrameBorderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        if (ctl != null)
        {
        }
    }

    #region Command
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public static readonly BindableProperty CommandProperty =
              BindableProperty.Create("Command", typeof(ICommand),
              typeof(TmMenuItem), null);

    public static BindableProperty CommandParameterProperty =
      BindableProperty.CreateAttached("CommandParameter", typeof(object),
                  typeof(TmMenuItem), null);

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public static BindableProperty IsValidProperty =
    BindableProperty.Create("IsValid", typeof(bool), typeof(TmMenuItem),
        true, BindingMode.OneWay, null, IsValidPropertyChanged);

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    /// <summary>
    /// Dims the whole grid to 20 percent opacity when false and restores full opacity when true.
    /// TapGestureRecognizer_Tapped also reads IsValid, so an invalid item looks faded and ignores
    /// taps.
    /// </summary>
    private static void IsValidPropertyChanged
        (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        var isValid = (bool)newValue;
        ctl.GridCtl.Opacity = isValid ? 1 : 0.2;    
    }

    /// <summary>
    /// Defaults to true, so taps are throttled unless a consumer sets this to false.
    /// </summary>
    public static BindableProperty AddTapDelayProperty =
   BindableProperty.Create("AddTapDelay", typeof(bool), typeof(TmMenuItem),
       true, BindingMode.OneWay);

    public bool AddTapDelay
    {
        get => (bool)GetValue(AddTapDelayProperty);
        set => SetValue(AddTapDelayProperty, value);
    }

    public static BindableProperty ShowSeperatorLineTopProperty =
 BindableProperty.Create("ShowSeperatorLineTop", typeof(bool), typeof(TmMenuItem),
     true, BindingMode.OneWay, null, ShowSeperatorLineTopPropertyChanged);

    public bool ShowSeperatorLineTop
    {
        get => (bool)GetValue(ShowSeperatorLineTopProperty);
        set => SetValue(ShowSeperatorLineTopProperty, value);
    }

    public static BindableProperty ShowSeperatorLineBottomProperty =
BindableProperty.Create("ShowSeperatorLineBottom", typeof(bool), typeof(TmMenuItem),
   true, BindingMode.OneWay, null, ShowSeperatorLineBottomPropertyChanged);

    public bool ShowSeperatorLineBottom
    {
        get => (bool)GetValue(ShowSeperatorLineBottomProperty);
        set => SetValue(ShowSeperatorLineBottomProperty, value);
    }

    /// <summary>
    /// Shows or hides the top line directly from the boolean. Because the default is true, the
    /// callback first runs when the value is set to false.
    /// </summary>
    private static void ShowSeperatorLineTopPropertyChanged
       (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        var isVisible = (bool)newValue;
        ctl.SeperatorLineTopCtl.IsVisible = isVisible;
    }

    private static void ShowSeperatorLineBottomPropertyChanged
      (BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmMenuItem)bindable;
        var isVisible = (bool)newValue;
        ctl.SeperatorLineBottomClt.IsVisible = isVisible;
    }

    /// <summary>
    /// Handler for the view's tap gesture. All three conditions must hold before anything runs, and
    /// the same CommandParameter is passed to both CanExecute and Execute.
    /// </summary>
    void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        if (Command != null
            && Command.CanExecute(CommandParameter)
            && IsValid)
        {
            if (AddTapDelay)
            {
                // Compares against the last executed tap, not the last tap. For example, taps at 0
                // ms, 1500 ms and 2100 ms run, are dropped (1500 is not above 2000), and run (2100
                // is above 2000).
                if ((DateTime.Now - lastClickTime).TotalMilliseconds > 2000)
                {
                    // The timestamp is recorded before Execute, so a command that takes a long
                    // time still counts from when the tap was accepted.
                    lastClickTime = DateTime.Now;
                    Command.Execute(CommandParameter);

                    // The view is disabled only after the command has been started. The lock that
                    // follows lasts half a second, shorter than the two-second window enforced
                    // above.
                    this.IsEnabled = false;
                    var app = Application.Current;
                    // This return comes after Execute, so a missing Application still runs the
                    // command but schedules no re-enable timer.
                    if (app == null)
                    {
                        return;
                    };

                    // Returning false from the callback stops the dispatcher timer after its first
                    // tick, so it fires only once and re-enables the view.
                    app.Dispatcher.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                    {
                        this.IsEnabled = true;
                        return false;
                    });
                }
            }
            else
            {
                // Without AddTapDelay every accepted tap executes immediately, with no timestamp
                // update and no disabling.
                Command.Execute(CommandParameter);
            }
        }
    }

    #endregion    

}
