/*
 * A six-box entry view for a one-time code, in which each box is an Entry inside a Border and all
 * boxes sit in one stack layout. Typing a single character in a box moves focus to the next box,
 * and emptying a box moves focus back to the previous one with its text selected. Every
 * text-change handler ends by joining the six box texts into the bindable OtpCode, so a bound
 * value follows each edit. The style properties pass their value to the matching inner controls.
 * NumberOfOtpBoxes hides trailing boxes and sizes each box to share the screen width.
 */
namespace EvriLia.Maui.Controls;

public partial class TmOtpControl : ContentView
{

    #region ControlStyle

    /// <summary>
    /// The value goes to the inner root element named TmOtpCtl, not to this ContentView itself.
    /// </summary>
    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
                                                nameof(ControlStyle),
                                                typeof(Style),
                                                typeof(TmOtpControl),
                                                default(Style),
                                                defaultBindingMode: BindingMode.OneWayToSource,
                                                propertyChanged: ControlStylePropertyChanged);

    public Style? ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }

    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmOtpControl)bindable;
        // A null newValue casts to a null Style, which clears the inner element's style.
        ctl.TmOtpCtl.Style = (Style)newValue;
    }
    #endregion

    #region StackLayoutStyle

    public static readonly BindableProperty StackLayoutStyleProperty = BindableProperty.CreateAttached(
                                                nameof(StackLayoutStyle),
                                                typeof(Style),
                                                typeof(TmOtpControl),
                                                default(Style),
                                                defaultBindingMode: BindingMode.OneWayToSource,
                                                propertyChanged: StackLayoutStylePropertyChanged);

    public Style? StackLayoutStyle
    {
        get => (Style)GetValue(StackLayoutStyleProperty);
        set => SetValue(StackLayoutStyleProperty, value);
    }

    private static void StackLayoutStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmOtpControl)bindable;
        // The null check skips the assignment while the named layout field has not been set.
        if (ctl.StackLayoutCtl != null) ctl.StackLayoutCtl.Style = (Style)newValue;
    }
    #endregion

    #region BorderStyle

    public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached(
                                                nameof(BorderStyle),
                                                typeof(Style),
                                                typeof(TmOtpControl),
                                                default(Style),
                                                defaultBindingMode: BindingMode.OneWayToSource,
                                                propertyChanged: BorderStylePropertyChanged);

    public Style? BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }

    /// <summary>
    /// One Style object is given to all six Borders, so through this property every box looks the
    /// same.
    /// </summary>
    private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmOtpControl)bindable;
        if (ctl.BorderCtl1 != null) ctl.BorderCtl1.Style = (Style)newValue;
        if (ctl.BorderCtl2 != null) ctl.BorderCtl2.Style = (Style)newValue;
        if (ctl.BorderCtl3 != null) ctl.BorderCtl3.Style = (Style)newValue;
        if (ctl.BorderCtl4 != null) ctl.BorderCtl4.Style = (Style)newValue;
        if (ctl.BorderCtl5 != null) ctl.BorderCtl5.Style = (Style)newValue;
        if (ctl.BorderCtl6 != null) ctl.BorderCtl6.Style = (Style)newValue;
    }
    #endregion

    #region EntryStyle

    public static readonly BindableProperty EntryStyleProperty = BindableProperty.CreateAttached(
                                                nameof(EntryStyle),
                                                typeof(Style),
                                                typeof(TmOtpControl),
                                                default(Style),
                                                defaultBindingMode: BindingMode.OneWayToSource,
                                                propertyChanged: EntryStylePropertyChanged);

    public Style? EntryStyle
    {
        get => (Style)GetValue(EntryStyleProperty);
        set => SetValue(EntryStyleProperty, value);
    }

    /// <summary>
    /// As with BorderStyle, all six entries receive the same Style instance, and any box whose
    /// field is null is skipped.
    /// </summary>
    private static void EntryStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmOtpControl)bindable;
        if (ctl.TxtCode1 != null) ctl.TxtCode1.Style = (Style)newValue;
        if (ctl.TxtCode2 != null) ctl.TxtCode2.Style = (Style)newValue;
        if (ctl.TxtCode3 != null) ctl.TxtCode3.Style = (Style)newValue;
        if (ctl.TxtCode4 != null) ctl.TxtCode4.Style = (Style)newValue;
        if (ctl.TxtCode5 != null) ctl.TxtCode5.Style = (Style)newValue;
        if (ctl.TxtCode6 != null) ctl.TxtCode6.Style = (Style)newValue;
    }
    #endregion

    #region NumberOf6DigitsInTheCode

    public static readonly BindableProperty NumberOfOtpBoxesProperty = BindableProperty.Create(
                                                nameof(NumberOfOtpBoxes),
                                                typeof(int),
                                                typeof(TmOtpControl),
                                                default(int),
                                                defaultBindingMode: BindingMode.OneWay,
                                                propertyChanged: NumberOfOtpBoxesPropertyChanged);

    public int NumberOfOtpBoxes
    {
        get => (int)GetValue(NumberOfOtpBoxesProperty);
        set => SetValue(NumberOfOtpBoxesProperty, value);
    }

    /// <summary>
    /// Sizes the boxes from the display width in device-independent units. Example: a 1080-pixel
    /// display at density 2.625 is about 411.43 units wide. With 4 boxes and a spacing of 10, that
    /// leaves 411.43 - 32 - 30 = 349.43 units, so each box gets about 87.36.
    /// </summary>
    private static void NumberOfOtpBoxesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmOtpControl)bindable;

        var numberOfOtpBoxes = (int)newValue;

        // Each threshold hides one box, so a value of 4 hides boxes 5 and 6. Box 1 has no
        // threshold and stays visible even for 0 or 1.
        if (numberOfOtpBoxes < 6) ctl.BorderCtl6.IsVisible = false;
        if (numberOfOtpBoxes < 5) ctl.BorderCtl5.IsVisible = false;
        if (numberOfOtpBoxes < 4) ctl.BorderCtl4.IsVisible = false;
        if (numberOfOtpBoxes < 3) ctl.BorderCtl3.IsVisible = false;
        if (numberOfOtpBoxes < 2) ctl.BorderCtl2.IsVisible = false;


        // The gap count is boxes minus one, because spacing falls only between neighbouring boxes.
        // The fixed 32 units come off the width before the gaps do.
        var totalInnerWidth = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 32 - ctl.StackLayoutCtl.Spacing * (numberOfOtpBoxes - 1);

        // A count of zero would divide by zero, so a fixed width of 40 is used instead.
        double boxWidth = numberOfOtpBoxes != 0 ? (totalInnerWidth / numberOfOtpBoxes)  : 40;

        // Hidden boxes also get the width cap. MaximumWidthRequest only limits how wide a box may
        // grow and does not force that width.
        if(ctl.BorderCtl6 != null) ctl.BorderCtl6.MaximumWidthRequest = boxWidth;
        if(ctl.BorderCtl5 != null) ctl.BorderCtl5.MaximumWidthRequest = boxWidth;
        if(ctl.BorderCtl4 != null) ctl.BorderCtl4.MaximumWidthRequest = boxWidth;
        if(ctl.BorderCtl3 != null) ctl.BorderCtl3.MaximumWidthRequest = boxWidth;
        if(ctl.BorderCtl2 != null) ctl.BorderCtl2.MaximumWidthRequest = boxWidth;
        if(ctl.BorderCtl1 != null) ctl.BorderCtl1.MaximumWidthRequest = boxWidth;
    }
    #endregion

    #region OtpCode

    public static readonly BindableProperty OtpCodeProperty = BindableProperty.Create(
                                                nameof(OtpCode),
                                                typeof(string),
                                                typeof(TmOtpControl),
                                                string.Empty,
                                                defaultBindingMode: BindingMode.TwoWay,
                                                propertyChanged: OtpCodePropertyChanged);

    /// <summary>
    /// The default binding mode is TwoWay, so a page binding receives the joined code whenever
    /// UpdateOtpCodeResult assigns it.
    /// </summary>
    public string OtpCode
    {
        get => (string)GetValue(OtpCodeProperty);
        set => SetValue(OtpCodeProperty, value);
    }

    private static void OtpCodePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    /// <summary>
    /// String concatenation treats a null Text as empty, so boxes "1", "2" and four untouched boxes
    /// give "12". Text in hidden boxes is still included.
    /// </summary>
    private void UpdateOtpCodeResult()
    {
        OtpCode = TxtCode1.Text +
                       TxtCode2.Text +
                       TxtCode3.Text +
                       TxtCode4.Text +
                       TxtCode5.Text +
                       TxtCode6.Text;
    }
    #endregion

    public TmOtpControl()
        {
            // Builds the XAML-named children (TxtCode1–6, BorderCtl1–6, StackLayoutCtl, TmOtpCtl)
            // that the handlers above and below reference.
            InitializeComponent();
      
        }
    





    /// <summary>
    /// The first box has no earlier box, so only the forward move applies. Any other length leaves
    /// focus in place.
    /// </summary>
    private void Code_1_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (TxtCode1.Text?.Length == 1)
        {
            TxtCode2.Focus();
        }

        UpdateOtpCodeResult();
    }

    private void Code_2_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Exactly one character advances focus. A paste of several characters leaves focus here
        // and is still joined into OtpCode as typed.
        if (TxtCode2.Text?.Length == 1)
        {
            TxtCode3.Focus();
        }
        else if (TxtCode2.Text?.Length == 0)
        {
            // Focus steps back to the previous box. The cursor goes to the start and the whole
            // text is selected so the next keystroke replaces that box's digit.
            TxtCode1.Focus();
            TxtCode1.CursorPosition = 0;
            // A box that has never been typed into may still hold null, which counts as an
            // empty selection.
            TxtCode1.SelectionLength = TxtCode1.Text?.Length ?? 0;
        }


        UpdateOtpCodeResult();
    }

    private void Code_3_TextChanged(object sender, TextChangedEventArgs e)
    {
        // This handler follows the same rule as box 2: one character moves focus to box 4, and an
        // empty box moves it back to box 3's neighbour, box 2, with its text selected.
        if (TxtCode3.Text?.Length == 1)
        {
            TxtCode4.Focus();
        }
        else if (TxtCode3.Text?.Length == 0)
        {
            TxtCode2.Focus();
            TxtCode2.CursorPosition = 0;
            TxtCode2.SelectionLength = TxtCode2.Text?.Length ?? 0;
        }


        UpdateOtpCodeResult();
    }

    private void Code_4_TextChanged(object sender, TextChangedEventArgs e)
    {
        // This handler follows the same forward and backward rule, one position further along.
        if (TxtCode4.Text?.Length == 1)
        {
            TxtCode5.Focus();
        }
        else if (TxtCode4.Text?.Length == 0)
        {
            TxtCode3.Focus();
            TxtCode3.CursorPosition = 0;
            TxtCode3.SelectionLength = TxtCode3.Text?.Length ?? 0;
        }



        UpdateOtpCodeResult();
    }
    private void Code_5_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Box 5 moves forward to the last box, box 6.
        if (TxtCode5.Text?.Length == 1)
        {
            TxtCode6.Focus();
        }
        else if (TxtCode5.Text?.Length == 0)
        {
            TxtCode4.Focus();
            TxtCode4.CursorPosition = 0;
            TxtCode4.SelectionLength = TxtCode4.Text?.Length ?? 0;
        }

        UpdateOtpCodeResult();
    }

    /// <summary>
    /// The last box has no next box, so a typed character keeps focus here. Only clearing it moves
    /// back to box 5.
    /// </summary>
    private void Code_6_TextChanged(object sender, TextChangedEventArgs e)
    {

        if (TxtCode6.Text?.Length == 0)
        {

            TxtCode5.Focus();
            TxtCode5.CursorPosition = 0;
            TxtCode5.SelectionLength = TxtCode5.Text?.Length ?? 0;
        }

        // This runs after the focus change as well, so OtpCode reflects the cleared box.
        UpdateOtpCodeResult();

    }



}
