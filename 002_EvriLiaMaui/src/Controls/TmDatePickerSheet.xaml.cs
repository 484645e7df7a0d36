/*
 * Shows one month as a grid of day items and lets the user pick a single date from it. Setting
 * PickerDateMonth updates the short month label and, once DayTemplateWidth and DayTemplateHeight
 * are both positive, DrawMonthDays rebuilds MonthDays and rebinds CtlFlexLayout to it. The days
 * start on a Monday, padded with the closing days of the previous month. Picking an item updates
 * the IsSelected flags and SelectedDate, then runs SelectedDateChangedCommand. The previous and
 * next month taps clear the selection and move PickerDateMonth by one month, which triggers a
 * redraw. The style properties push each assigned Style onto named child elements.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Controls;

public partial class TmDatePickerSheet
{
	#region BindableProperty

	/// <summary>
	/// Each style property's change handler casts the bindable to TmDatePickerSheet and writes the
	/// value straight onto a child element, so it only works when set on this control. ControlStyle
	/// goes to the root element CtlTmDatePickerSheet.
	/// </summary>
	public static readonly BindableProperty ControlStyleProperty =
		BindableProperty.Create(nameof(ControlStyle), typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: ControlStylePropertyChanged);

	public Style ControlStyle
	{
		get => (Style)GetValue(ControlStyleProperty);
		set => SetValue(ControlStyleProperty, value);
	}

	static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.CtlTmDatePickerSheet.Style = (Style)newValue;
	}

	#region DayGrid

	/// <summary>
	/// Although registered with CreateAttached, it is read and written through the GridStyle
	/// instance property, and its handler styles only DayGridCtl.
	/// </summary>
	public static readonly BindableProperty GridStyleProperty =
		BindableProperty.CreateAttached("GridStyle", typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: GridStylePropertyChanged);

	static void GridStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.DayGridCtl.Style = (Style)newvalue;
	}

	public Style GridStyle
	{
		get => (Style)GetValue(GridStyleProperty);
		set => SetValue(GridStyleProperty, value);
	}

	#endregion DayGrid

	#region WeekDayLabel

	public static readonly BindableProperty WeekDayLabelStyleProperty =
		BindableProperty.CreateAttached("WeekDayLabelStyle", typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: WeekDayLabelStylePropertyChanged);

	/// <summary>
	/// The one Style is shared by all seven weekday header labels, so they always look alike.
	/// </summary>
	static void WeekDayLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.WeekDay1.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay2.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay3.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay4.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay5.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay6.Style = (Style)newvalue;
		tmDatePickerSheet.WeekDay7.Style = (Style)newvalue;
	}

	public Style WeekDayLabelStyle
	{
		get => (Style)GetValue(WeekDayLabelStyleProperty);
		set
		{
            // The setter skips SetValue when the new Style equals the current one under the !=
            // check. The same pattern appears in the month label setters below.
            if (WeekDayLabelStyle != value)
                SetValue(WeekDayLabelStyleProperty, value);
        }
	}

	#endregion WeekDayLabel

	#region MonthLabel

	public static readonly BindableProperty MonthLabelStyleProperty =
		BindableProperty.CreateAttached("MonthLabelStyle", typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: MonthLabelStylePropertyChanged);

	static void MonthLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.CtlMonthLabel.Style = (Style)newvalue;
	}

	public Style MonthLabelStyle
	{
		get => (Style)GetValue(MonthLabelStyleProperty);
		set
		{
            if (MonthLabelStyle != value)
                SetValue(MonthLabelStyleProperty, value);
        }
	}

	#endregion MonthLabel

	#region PreviousMonthLabel

	public static readonly BindableProperty PreviousMonthLabelStyleProperty =
		BindableProperty.CreateAttached("PreviousMonthLabelStyle", typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: PreviousMonthLabelStylePropertyChanged);

	static void PreviousMonthLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.CtlPreviousMonthLabel.Style = (Style)newvalue;
	}

	public Style PreviousMonthLabelStyle
	{
		get => (Style)GetValue(PreviousMonthLabelStyleProperty);
		set
		{
			if (PreviousMonthLabelStyle != value)
				SetValue(PreviousMonthLabelStyleProperty, value);
		}
	}

	#endregion PreviousMonthLabel

	#region NextMonthLabel

	public static readonly BindableProperty NextMonthLabelStyleProperty =
		BindableProperty.CreateAttached("NextMonthLabelStyle", typeof(Style),
		typeof(TmDatePickerSheet), null, BindingMode.OneWayToSource, propertyChanged: NextMonthLabelStylePropertyChanged);

	static void NextMonthLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		TmDatePickerSheet tmDatePickerSheet = (TmDatePickerSheet)bindable;
		tmDatePickerSheet.CtlNextMonthLabel.Style = (Style)newvalue;
	}

	public Style NextMonthLabelStyle
	{
		get => (Style)GetValue(NextMonthLabelStyleProperty);
		set
		{
			if (NextMonthLabelStyle != value)
				SetValue(NextMonthLabelStyleProperty, value);
		}
	}

	#endregion NextMonthLabel

	public static readonly BindableProperty SelectedDateChangedCommandProperty =
		BindableProperty.Create(nameof(SelectedDateChangedCommand), typeof(ICommand), typeof(TmDatePickerSheet));

	public ICommand SelectedDateChangedCommand
	{
		get => (ICommand)GetValue(SelectedDateChangedCommandProperty);
		set => SetValue(SelectedDateChangedCommandProperty, value);
	}

	public static readonly BindableProperty DataTemplateSelectorProperty =
		BindableProperty.Create(nameof(DataTemplateSelector), typeof(DataTemplateSelector), typeof(TmDatePickerSheet),
								propertyChanged: DataTemplateSelectorChanged);

	public DataTemplateSelector DataTemplateSelector
	{
		get => (DataTemplateSelector)GetValue(DataTemplateSelectorProperty);
		set => SetValue(DataTemplateSelectorProperty, value);
	}

	/// <summary>
	/// Only a non-null selector is applied, so setting it to null leaves the current ItemTemplate
	/// in place. This handler and DataTemplateChanged both write CtlFlexLayout.ItemTemplate, so
	/// whichever is set last wins.
	/// </summary>
	static void DataTemplateSelectorChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is TmDatePickerSheet tmDatePickerSheet)
		{
			if (newValue is DataTemplateSelector dataTemplateSelector)
				tmDatePickerSheet.CtlFlexLayout.ItemTemplate = dataTemplateSelector;
		}
	}

	public static readonly BindableProperty DataTemplateProperty =
		BindableProperty.Create(nameof(DataTemplate), typeof(DataTemplate), typeof(TmDatePickerSheet),
								propertyChanged: DataTemplateChanged);

	static void DataTemplateChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is TmDatePickerSheet tmDatePickerSheet)
		{
			if (newValue is DataTemplate dataTemplate)
				tmDatePickerSheet.CtlFlexLayout.ItemTemplate = dataTemplate;
		}
	}

	public DataTemplate DataTemplate
	{
		get => (DataTemplate)GetValue(DataTemplateProperty);
		set => SetValue(DataTemplateProperty, value);
	}

	/// <summary>
	/// DrawMonthDays replaces this collection with a new one on every redraw rather than editing it
	/// in place. For that reason it also has to assign ItemsSource again.
	/// </summary>
	public static BindableProperty MonthDaysProperty =
		BindableProperty.Create(nameof(MonthDays),
		typeof(ObservableCollection<TmDatePickerSheetDayModel>),
		typeof(TmDatePickerSheet), new ObservableCollection<TmDatePickerSheetDayModel>(), BindingMode.TwoWay);

	public ObservableCollection<TmDatePickerSheetDayModel> MonthDays
	{
		get => (ObservableCollection<TmDatePickerSheetDayModel>)GetValue(MonthDaysProperty);
		set => SetValue(MonthDaysProperty, value);
	}


	public static BindableProperty PickerDateMonthProperty =
		BindableProperty.CreateAttached(nameof(PickerDateMonth),
		typeof(DateOnly),
		typeof(TmDatePickerSheet), DateOnly.MinValue, BindingMode.TwoWay,
		propertyChanged: HandlePickerDateMonthPropertyChanged);

	public DateOnly PickerDateMonth
	{
		get => (DateOnly)GetValue(PickerDateMonthProperty);
		set => SetValue(PickerDateMonthProperty, value);
	}

	static void HandlePickerDateMonthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// DateOnly.MinValue works as "no month". Setting it leaves both the label and the day list
		// unchanged.
		if (newValue == null || (DateOnly)newValue == DateOnly.MinValue)
			return;

		TmDatePickerSheet picker = (TmDatePickerSheet)bindable;

		int currentMonth = ((DateOnly)oldValue).Month;
		int newMonth = ((DateOnly)newValue).Month;

		// The month name comes from the current culture and is cut to at most three characters.
		string month = ((DateOnly)newValue).ToString("MMMM");
		// For example, in an English culture "March" becomes "Mar" and is then cased to an upper
		// first letter with the rest lower. Names shorter than three characters are kept whole.
		month = month.Substring(0, Math.Min(3, month.Length));
		var textCaseConverter = new TextCaseConverter();
		picker.CtlMonthLabel.Text = textCaseConverter.ConvertFrom(month, TextCaseType.FirstUpperRestLower, null);

		// A change that keeps the month and year only updates the label. Count 0 forces the first
		// draw once the day sizes are set.
		if (currentMonth != newMonth || ((DateOnly)oldValue).Year != ((DateOnly)newValue).Year || picker.MonthDays.Count == 0)
		{
			picker.DrawMonthDays(picker);
		}
	}

	public static BindableProperty SelectedDateProperty =
		BindableProperty.CreateAttached(nameof(SelectedDate),
		typeof(DateOnly?),
		typeof(TmDatePickerSheet), null, BindingMode.TwoWay,
		propertyChanged: HandleSelectedDatePropertyChanged);

	public DateOnly? SelectedDate
	{
		get => (DateOnly?)GetValue(SelectedDateProperty);
		set => SetValue(SelectedDateProperty, value);
	}

	static void HandleSelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		TmDatePickerSheet targetView = (TmDatePickerSheet)bindable;

		if (targetView.SelectedDate.HasValue)
		{
			// FirstOrDefault yields null when the date lies outside the drawn days, so nothing in
			// the grid is selected. Clearing SelectedDate does not reset SelectedItem here.
			targetView.CtlFlexLayout.SelectedItem = targetView.MonthDays.FirstOrDefault(x => x.Date == targetView.SelectedDate);
		}
	}

	public static readonly BindableProperty DayTemplateWidthProperty =
		BindableProperty.Create(nameof(DayTemplateWidth), typeof(int),
		typeof(TmDatePickerSheet), 0, propertyChanged: DayTemplateWidthPropertyChanged);

	// This is needed for Flexa Layout item size
	static void DayTemplateWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// Both size handlers call DrawMonthDays, which does nothing until both sizes are above
		// zero. Setting width 40 and then height 40 draws only on the second call. Later size
		// changes rebuild the whole list because every day model copies the sizes when it is
		// created.
		TmDatePickerSheet picker = (TmDatePickerSheet)bindable;
		picker.DrawMonthDays(picker);
	}

	public int DayTemplateWidth
	{
		get => (int)GetValue(DayTemplateWidthProperty);
		set => SetValue(DayTemplateWidthProperty, value);
	}

	public static readonly BindableProperty DayTemplateHeightProperty =
		BindableProperty.Create(nameof(DayTemplateHeight), typeof(int),
		typeof(TmDatePickerSheet), 0, propertyChanged: DayTemplateHeightPropertyChanged);

	// This is needed for Flexa Layout item size
	static void DayTemplateHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		TmDatePickerSheet picker = (TmDatePickerSheet)bindable;
		picker.DrawMonthDays(picker);
	}

	public int DayTemplateHeight
	{
		get => (int)GetValue(DayTemplateHeightProperty);
		set => SetValue(DayTemplateHeightProperty, value);
	}

	public static BindableProperty MaximumDateProperty =
		BindableProperty.CreateAttached(nameof(MaximumDate),
		typeof(DateOnly),
		typeof(TmDatePickerSheet), DateOnly.MaxValue, BindingMode.TwoWay,
		propertyChanged: HandleMaximumDatePropertyChanged);

	public DateOnly MaximumDate
	{
		get => (DateOnly)GetValue(MaximumDateProperty);
		set => SetValue(MaximumDateProperty, value);
	}

	static void HandleMaximumDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		TmDatePickerSheet picker = (TmDatePickerSheet)bindable;
	}

	public static BindableProperty MinimumDateProperty =
		BindableProperty.CreateAttached(nameof(MinimumDate),
		typeof(DateOnly),
		typeof(TmDatePickerSheet), DateOnly.MinValue, BindingMode.TwoWay,
		propertyChanged: HandleMinimumDatePropertyChanged);

	public DateOnly MinimumDate
	{
		get => (DateOnly)GetValue(MinimumDateProperty);
		set => SetValue(MinimumDateProperty, value);
	}

	static void HandleMinimumDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		TmDatePickerSheet picker = (TmDatePickerSheet)bindable;

		DateOnly minDate = (DateOnly)newValue;
	}

	#endregion BindableProperty

	public TmDatePickerSheet()
	{
		// InitializeComponent must run first, because the PickerDateMonth handler writes to
		// CtlMonthLabel. Setting today's date fills the label, but no days are drawn yet while
		// both sizes are still zero.
		InitializeComponent();

		PickerDateMonth = DateOnly.FromDateTime(DateTime.Today);
		// initialize CollectionView
		CtlFlexLayout.ItemsSource = MonthDays;
	}

	/// <summary>
	/// Sets MonthDates to control
	/// </summary>
	/// <param name="control">TmDatePickerSheet</param>
	void DrawMonthDays(TmDatePickerSheet control)
	{
		// draw the view from mondaySheetgrid
		if (control.DayTemplateHeight <= 0 || control.DayTemplateWidth <= 0)
			return;

		// Months in the year 2000 or earlier are never drawn. Only Year and Month of
		// PickerDateMonth are used here, never its day.
		if (PickerDateMonth.Year <= 2000)
			return;

		ObservableCollection<TmDatePickerSheetDayModel> dayModels = [];
		int numberOfDaysInCurrentMonth = DateTime.DaysInMonth(PickerDateMonth.Year, PickerDateMonth.Month);
		DateTime firstDayInCurrentMonth = new(PickerDateMonth.Year, PickerDateMonth.Month, 1);
		DayOfWeek firstDayOfWeekInCurrentMonth = firstDayInCurrentMonth.DayOfWeek;

		if (firstDayOfWeekInCurrentMonth != DayOfWeek.Monday)
		{
			// find the last days of last month to fill the first empty spaces of the grid
			DateOnly lastMonthDays = PickerDateMonth.AddMonths(-1);
			int daysInPreviousMonth = DateTime.DaysInMonth(lastMonthDays.Year, lastMonthDays.Month);
			// This counts the leading days needed for a Monday-first grid. Sunday (0) gives 6 and
			// Tuesday (2) gives 1. If the first day is a Wednesday (3) it gives 2, so with a
			// 30-day previous month the loop adds days 29 and 30.
			int numberOfOldDaysBeForFirstDateOfCurrentMonthToAdd = ((int)firstDayOfWeekInCurrentMonth + 6) % 7;

			for (int i = daysInPreviousMonth - numberOfOldDaysBeForFirstDateOfCurrentMonthToAdd + 1; i <= daysInPreviousMonth; i++)
			{
				dayModels.Add(new TmDatePickerSheetDayModel
				{
					Date = new DateOnly(lastMonthDays.Year, lastMonthDays.Month, i),
					Text = i.ToString(),
					IsSelected = (SelectedDate == new DateOnly(lastMonthDays.Year, lastMonthDays.Month, i)),
					ItemWith = DayTemplateWidth,
					ItemHeight = DayTemplateHeight
				});
			}
		}

		// The list ends with the month's last day. No days from the next month are added to fill
		// the final row.
		for (int i = 1; i <= numberOfDaysInCurrentMonth; i++)
		{
			dayModels.Add(new TmDatePickerSheetDayModel
			{
				Date = new DateOnly(PickerDateMonth.Year, PickerDateMonth.Month, i),
				Text = i.ToString(),
				IsSelected = (SelectedDate == new DateOnly(PickerDateMonth.Year, PickerDateMonth.Month, i)),
				ItemWith = DayTemplateWidth,
				ItemHeight = DayTemplateHeight
			});
		}

		MonthDays = dayModels;
		// Rebinding is needed because MonthDays now holds a new collection. Reselecting afterwards
		// marks the chosen day in the grid when it falls within the drawn range.
		control.CtlFlexLayout.ItemsSource = MonthDays;
		if (SelectedDate.HasValue)
		{
			control.CtlFlexLayout.SelectedItem = MonthDays.FirstOrDefault(x => x.Date == SelectedDate);
		}
	}

	void PreviousMonthTapped(object sender, TappedEventArgs e)
	{
		// The selection is cleared before the month changes, so the redraw creates every day model
		// with IsSelected false.
		SelectedDate = null;
		// DateOnly.AddMonths clamps the day when it does not exist: 31 January plus one month
		// gives the last day of February. This is harmless, since drawing ignores the day.
		PickerDateMonth = PickerDateMonth.AddMonths(-1);
	}

	void NextMonthTapped(object sender, TappedEventArgs e)
	{
		SelectedDate = null;
		PickerDateMonth = PickerDateMonth.AddMonths(1);
	}

	void DateTapped(object sender, SelectionChangedEventArgs e)
	{
		// Only the first item of each selection is used; single selection is expected.
		var selectedDay = e.CurrentSelection.Count > 0 ? (TmDatePickerSheetDayModel)e.CurrentSelection.First() : null;
		var previousSelectedDay = e.PreviousSelection.Count > 0 ? (TmDatePickerSheetDayModel)e.PreviousSelection.First() : null;

		// The old item is cleared before the new one is set, so SelectedDate ends as the new date.
		// If the selection was only removed, it stays null.
		if (previousSelectedDay != null)
		{
			previousSelectedDay.IsSelected = false;
			SelectedDate = null;
		}

		if (selectedDay != null)
		{
			selectedDay.IsSelected = true;
			SelectedDate = selectedDay.Date;
		}

		// The command runs with a null parameter after every selection change, deselection
		// included. Handlers must read SelectedDate to learn the new value.
		SelectedDateChangedCommand?.Execute(null);
	}
}
