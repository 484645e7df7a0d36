/*
 * Declares the bindable properties of the calendar sheet: style slots for the grid and its labels,
 * the displayed month model, the selected date with a change command, and day cell sizes. Each is
 * registered once as a static field, and most send changes to a static handler in the rest of the
 * partial class.
 */
using System.Windows.Input;

namespace EvriLia.Maui.Controls;

public partial class TmCalendarSheet : ContentView
{
    /// <summary>
    /// The default mode OneWayToSource means a binding that sets no mode copies the control's value
    /// to the source, not the reverse. The other style properties use the same mode, except
    /// NextMonthLabelStyle.
    /// </summary>
    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(nameof(ControlStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: ControlStylePropertyChanged);

    /// <summary>
    /// Registered as attached, so the value can be set on any bindable object, and the change
    /// handler receives that object, which is not necessarily this control.
    /// </summary>
    public static readonly BindableProperty GridStyleProperty = BindableProperty.CreateAttached(nameof(GridStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: GridStylePropertyChanged);

    public static readonly BindableProperty WeekDayLabelStyleProperty = BindableProperty.CreateAttached(nameof(WeekDayLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: WeekDayLabelStylePropertyChanged);

    public static readonly BindableProperty DayNrLabelStyleProperty = BindableProperty.CreateAttached(nameof(DayNrLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: DayNrLabelStylePropertyChanged);

    public static readonly BindableProperty WeekNrLabelStyleProperty = BindableProperty.CreateAttached(nameof(WeekNrLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: WeekNrLabelStylePropertyChanged);


    public static readonly BindableProperty MonthLabelStyleProperty = BindableProperty.CreateAttached(nameof(MonthLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: MonthLabelStylePropertyChanged);

    public static readonly BindableProperty PreviousMonthLabelStyleProperty = BindableProperty.CreateAttached(nameof(PreviousMonthLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWayToSource, null, propertyChanged: PreviousMonthLabelStylePropertyChanged);

    /// <summary>
    /// No change handler is registered, so setting this style runs no callback here.
    /// </summary>
    public static readonly BindableProperty NextMonthLabelStyleProperty = BindableProperty.CreateAttached(nameof(NextMonthLabelStyle),
        typeof(Style), typeof(TmCalendarSheet),
        null, BindingMode.OneWay);

    public static readonly BindableProperty SelectedDateChangedCommandProperty = BindableProperty.Create(nameof(SelectedDateChangedCommand),
        typeof(ICommand), typeof(TmCalendarSheet), null, BindingMode.OneWay);

    /// <summary>
    /// The default model is built once with this static field and is the default value for every
    /// instance whose Month is not set.
    /// </summary>
    public static BindableProperty MonthProperty = BindableProperty.Create(nameof(Month),
        typeof(TmCalendarSheetMonthModel), typeof(TmCalendarSheet),
        new TmCalendarSheetMonthModel(), BindingMode.TwoWay);

    /// <summary>
    /// Null means no date is selected; TwoWay lets a bound source both set the selection and
    /// receive it.
    /// </summary>
    public static BindableProperty SelectedDateProperty = BindableProperty.CreateAttached(nameof(SelectedDate),
        typeof(DateTime?), typeof(TmCalendarSheet),
        null, BindingMode.TwoWay, null, propertyChanged: HandleSelectedDatePropertyChanged);

    /// <summary>
    /// Width and height both default to 0, and each sends changes to its own handler.
    /// </summary>
    public static readonly BindableProperty DayTemplateWidthProperty = BindableProperty.Create(nameof(DayTemplateWidth),
        typeof(int), typeof(TmCalendarSheet),
        0, BindingMode.OneWay, null, propertyChanged: DayTemplateWidthPropertyChanged);

    public static readonly BindableProperty DayTemplateHeightProperty = BindableProperty.Create(nameof(DayTemplateHeight),
        typeof(int), typeof(TmCalendarSheet),
        0, BindingMode.OneWay, null, propertyChanged: DayTemplateHeightPropertyChanged);
}
