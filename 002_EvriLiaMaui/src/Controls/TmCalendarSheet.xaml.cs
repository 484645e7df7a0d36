/*
 * Builds a month calendar sheet entirely in code: a Grid with a week-number column, seven day
 * columns, a weekday header row and forty-two day cells laid out as six weeks. Titles, header
 * widths, week numbers and day cells are bound by path to the BindingContext, reading MonthTitle,
 * YearTitle, ItemWith and Days[0] to Days[41]. The style properties each copy one Style onto a
 * whole group of child controls through their change callbacks. Tapping a day cell runs
 * SelectedDateChangedCommand with that cell's BindingContext, so the command's owner decides what
 * selection means.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Layouts;
using System;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Resources.Translations;


namespace EvriLia.Maui.Controls
{
    public partial class TmCalendarSheet : ContentView
    {
        /// <summary>
        /// Reference to the sheet itself, set first in InitializeComponent;
        /// ControlStylePropertyChanged applies the control style through it.
        /// </summary>
        private TmCalendarSheet CtlTmCalendarSheet;
        /// <summary>
        /// Root grid that becomes Content; it is created in InitializeComponent, so the constructor
        /// can only set its columns and rows after that call.
        /// </summary>
        private Grid DayGridCtl;
        private Label MonthTitleCtl;
        private Label YearTitleCtl;
        private Label WeekDay1;
        private Label WeekDay2;
        private Label WeekDay3;
        private Label WeekDay4;
        private Label WeekDay5;
        private Label WeekDay6;
        private Label WeekDay7;
        /// <summary>
        /// One label per week row in column 0, showing the week number of the first day in that
        /// row.
        /// </summary>
        private Label WeekNr1;
        private Label WeekNr2;
        private Label WeekNr3;
        private Label WeekNr4;
        private Label WeekNr5;
        private Label WeekNr6;
        /// <summary>
        /// Day cells in reading order: DayNr{n} sits in week row n / 7 and day column n % 7 + 1 and
        /// is bound to Days[n]; the fields let the style callback reach every cell.
        /// </summary>
        private TmDateDayCell DayNr0;
        private TmDateDayCell DayNr1;
        private TmDateDayCell DayNr2;
        private TmDateDayCell DayNr3;
        private TmDateDayCell DayNr4;
        private TmDateDayCell DayNr5;
        private TmDateDayCell DayNr6;
        private TmDateDayCell DayNr7;
        private TmDateDayCell DayNr8;
        private TmDateDayCell DayNr9;
        private TmDateDayCell DayNr10;
        private TmDateDayCell DayNr11;
        private TmDateDayCell DayNr12;
        private TmDateDayCell DayNr13;
        private TmDateDayCell DayNr14;
        private TmDateDayCell DayNr15;
        private TmDateDayCell DayNr16;
        private TmDateDayCell DayNr17;
        private TmDateDayCell DayNr18;
        private TmDateDayCell DayNr19;
        private TmDateDayCell DayNr20;
        private TmDateDayCell DayNr21;
        private TmDateDayCell DayNr22;
        private TmDateDayCell DayNr23;
        private TmDateDayCell DayNr24;
        private TmDateDayCell DayNr25;
        private TmDateDayCell DayNr26;
        private TmDateDayCell DayNr27;
        private TmDateDayCell DayNr28;
        private TmDateDayCell DayNr29;
        private TmDateDayCell DayNr30;
        private TmDateDayCell DayNr31;
        private TmDateDayCell DayNr32;
        private TmDateDayCell DayNr33;
        private TmDateDayCell DayNr34;
        private TmDateDayCell DayNr35;
        private TmDateDayCell DayNr36;
        private TmDateDayCell DayNr37;
        private TmDateDayCell DayNr38;
        private TmDateDayCell DayNr39;
        private TmDateDayCell DayNr40;
        private TmDateDayCell DayNr41;

        public TmCalendarSheet()
        {
            // Must run before the definitions below, because DayGridCtl is null until it is
            // created there.
            InitializeComponent();

            // Converts the screen width from pixels to device-independent units by the density,
            // subtracts 54 units and splits the rest into seven day columns. Example: 1080 px at
            // density 2.75 gives 392.7 - 54 = 338.7, and 338.7 / 7 is about 48.4, which
            // Convert.ToInt32 rounds to 48. The width is read only here, so later resizing or
            // rotation does not change it.
            int tmpColWidth = Convert.ToInt32(((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 54) / 7);
            // Column 0 is the 20-unit week-number column; columns 1 to 7 are Monday to Sunday,
            // matching CreateWeekDayLabel and CreateDayCell.
            DayGridCtl.ColumnDefinitions = new Microsoft.Maui.Controls.ColumnDefinitionCollection()
            {
                new Microsoft.Maui.Controls.ColumnDefinition {Width = new GridLength(20)},
                new Microsoft.Maui.Controls.ColumnDefinition {Width = new GridLength(tmpColWidth)},
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) },
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) },
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) },
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) },
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) },
                new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(tmpColWidth) }
            };
            // Row 0, where the titles land because they set no row, and row 7, where CreateDayCell
            // puts the sixth week, are zero-star rows; row 1 is the 20-unit weekday header and
            // rows 2 to 6 are fixed 68-unit week rows.
            DayGridCtl.RowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection()
            {
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(0, GridUnitType.Star) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(20) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(68) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(68) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(68) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(68) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(68) },
                new Microsoft.Maui.Controls.RowDefinition { Height = new GridLength(0, GridUnitType.Star) }
            };
        }

        #region == Layout ==
        /// <summary>
        /// Builds the control tree by hand. The month title spans columns 0 to 3 and the year title
        /// columns 4 to 7, right-aligned. Weekday headers go into columns 1 to 7 in Monday-first
        /// order. The loop then creates one week-number label and seven cells per week, so
        /// dayCells[week * 7 + day] matches its grid position. Only the fifth and sixth week
        /// numbers bind IsVisible, to the first day of their row (Days[28], Days[35]), so those
        /// numbers hide together with that day. The grid is assigned to Content last.
        /// </summary>
        private void InitializeComponent()
        {
            CtlTmCalendarSheet = this;
            BackgroundColor = AppColors.PageBackgroundColor;

            DayGridCtl = new Grid { VerticalOptions = LayoutOptions.Center };

            // Month title, upper left
            MonthTitleCtl = new Label();
            Grid.SetColumn(MonthTitleCtl, 0);
            Grid.SetColumnSpan(MonthTitleCtl, 4);
            MonthTitleCtl.SetBinding(Label.TextProperty, "MonthTitle");
            DayGridCtl.Children.Add(MonthTitleCtl);

            // Year title, upper right
            YearTitleCtl = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(YearTitleCtl, 4);
            Grid.SetColumnSpan(YearTitleCtl, 4);
            YearTitleCtl.SetBinding(Label.TextProperty, "YearTitle");
            DayGridCtl.Children.Add(YearTitleCtl);

            // Weekday headers
            WeekDay1 = CreateWeekDayLabel(1, TmResources.Monday_Short);
            WeekDay2 = CreateWeekDayLabel(2, TmResources.Tuesday_Short);
            WeekDay3 = CreateWeekDayLabel(3, TmResources.Wednesday_Short);
            WeekDay4 = CreateWeekDayLabel(4, TmResources.Thursday_Short);
            WeekDay5 = CreateWeekDayLabel(5, TmResources.Friday_Short);
            WeekDay6 = CreateWeekDayLabel(6, TmResources.Saturday_Short);
            WeekDay7 = CreateWeekDayLabel(7, TmResources.Sunday_Short);

            // Six weeks: week number followed by seven day cells
            var weekNrLabels = new Label[6];
            var dayCells = new TmDateDayCell[42];
            for (var week = 0; week < 6; week++)
            {
                weekNrLabels[week] = CreateWeekNrLabel(week);
                for (var day = 0; day < 7; day++)
                {
                    dayCells[week * 7 + day] = CreateDayCell(week * 7 + day);
                }
            }

            WeekNr1 = weekNrLabels[0];
            WeekNr2 = weekNrLabels[1];
            WeekNr3 = weekNrLabels[2];
            WeekNr4 = weekNrLabels[3];
            WeekNr5 = weekNrLabels[4];
            WeekNr6 = weekNrLabels[5];

            WeekNr1.FontAutoScalingEnabled = false;
            WeekNr5.SetBinding(VisualElement.IsVisibleProperty, "Days[28].IsVisible");
            WeekNr6.SetBinding(VisualElement.IsVisibleProperty, "Days[35].IsVisible");

            DayNr0 = dayCells[0];
            DayNr1 = dayCells[1];
            DayNr2 = dayCells[2];
            DayNr3 = dayCells[3];
            DayNr4 = dayCells[4];
            DayNr5 = dayCells[5];
            DayNr6 = dayCells[6];
            DayNr7 = dayCells[7];
            DayNr8 = dayCells[8];
            DayNr9 = dayCells[9];
            DayNr10 = dayCells[10];
            DayNr11 = dayCells[11];
            DayNr12 = dayCells[12];
            DayNr13 = dayCells[13];
            DayNr14 = dayCells[14];
            DayNr15 = dayCells[15];
            DayNr16 = dayCells[16];
            DayNr17 = dayCells[17];
            DayNr18 = dayCells[18];
            DayNr19 = dayCells[19];
            DayNr20 = dayCells[20];
            DayNr21 = dayCells[21];
            DayNr22 = dayCells[22];
            DayNr23 = dayCells[23];
            DayNr24 = dayCells[24];
            DayNr25 = dayCells[25];
            DayNr26 = dayCells[26];
            DayNr27 = dayCells[27];
            DayNr28 = dayCells[28];
            DayNr29 = dayCells[29];
            DayNr30 = dayCells[30];
            DayNr31 = dayCells[31];
            DayNr32 = dayCells[32];
            DayNr33 = dayCells[33];
            DayNr34 = dayCells[34];
            DayNr35 = dayCells[35];
            DayNr36 = dayCells[36];
            DayNr37 = dayCells[37];
            DayNr38 = dayCells[38];
            DayNr39 = dayCells[39];
            DayNr40 = dayCells[40];
            DayNr41 = dayCells[41];

            Content = DayGridCtl;
        }

        private Label CreateWeekDayLabel(int column, string text)
        {
            var label = new Label { Text = text };
            // Row 1 is the header row above the week rows.
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            // The width comes from the BindingContext's ItemWith value, not from the column width
            // computed in the constructor.
            label.SetBinding(VisualElement.WidthRequestProperty, "ItemWith");
            DayGridCtl.Children.Add(label);
            return label;
        }

        /// <summary>
        /// Creates the week-number label for week row 0 to 5 and adds it to column 0.
        /// </summary>
        private Label CreateWeekNrLabel(int week)
        {
            var label = new Label
            {
                Margin = new Thickness(0),
                LineHeight = 1,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, week + 2);
            Grid.SetColumn(label, 0);
            // Reads the week number from the first day of that row; for example, week 2 binds
            // Days[14].WeekNr.
            label.SetBinding(Label.TextProperty, $"Days[{week * 7}].WeekNr");
            DayGridCtl.Children.Add(label);
            return label;
        }

        /// <summary>
        /// Creates the day cell for index 0 to 41, binds it to the matching Days entry and wires up
        /// its tap.
        /// </summary>
        private TmDateDayCell CreateDayCell(int index)
        {
            var cell = new TmDateDayCell();
            // Integer division gives the week row and the remainder gives the weekday. Index 17
            // lands at row 17 / 7 + 2 = 4 and column 17 % 7 + 1 = 4, the Thursday of the third
            // week.
            Grid.SetRow(cell, index / 7 + 2);
            Grid.SetColumn(cell, index % 7 + 1);
            cell.SetBinding(TmDateDayCell.DayItemProperty, $"Days[{index}]");

            // Each cell gets its own recognizer, but all of them share one handler, which finds
            // the cell through the sender.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_OnTapped;
            cell.GestureRecognizers.Add(tapGestureRecognizer);

            DayGridCtl.Children.Add(cell);
            return cell;
        }
        #endregion

        #region Style Properties
        // Default and fallback control style
        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }
        /// <summary>
        /// Applies the new style to the sheet itself through its self reference.
        /// </summary>
        private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            ((StyleableElement)tmp.CtlTmCalendarSheet).Style = (Style)newValue;
        }

        /// <summary>
        /// Applies the new style to the inner day grid rather than to the sheet.
        /// </summary>
        private static void GridStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            ((StyleableElement)tmp.DayGridCtl).Style = (Style)newvalue;
        }
        public Style GridStyle
        {
            get => (Style)GetValue(GridStyleProperty);
            set => SetValue(GridStyleProperty, value);
        }

        public Style WeekDayLabelStyle
        {
            get => (Style)GetValue(WeekDayLabelStyleProperty);
            set
            {
                // Skips SetValue when the style is unchanged.
                if (WeekDayLabelStyle != value)
                {
                    SetValue(WeekDayLabelStyleProperty, value);
                }
            }
        }
        /// <summary>
        /// Copies one style onto all seven weekday header labels.
        /// </summary>
        private static void WeekDayLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;

            tmp.WeekDay1.Style = (Style)newvalue;
            tmp.WeekDay2.Style = (Style)newvalue;
            tmp.WeekDay3.Style = (Style)newvalue;
            tmp.WeekDay4.Style = (Style)newvalue;
            tmp.WeekDay5.Style = (Style)newvalue;
            tmp.WeekDay6.Style = (Style)newvalue;
            tmp.WeekDay7.Style = (Style)newvalue;
        }

        public Style DayNrLabelStyle
        {
            get => (Style)GetValue(DayNrLabelStyleProperty);
            set
            {
                if (DayNrLabelStyle != value)
                {
                    SetValue(DayNrLabelStyleProperty, value);
                }
            }
        }
        /// <summary>
        /// Forwards the style to the DayNrLabelStyle of all 42 day cells rather than setting each
        /// cell's own Style; the blank lines group the assignments by week row.
        /// </summary>
        private static void DayNrLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            tmp.DayNr0.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr1.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr2.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr3.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr4.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr5.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr6.DayNrLabelStyle = (Style)newvalue;

            tmp.DayNr7.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr8.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr9.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr10.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr11.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr12.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr13.DayNrLabelStyle = (Style)newvalue;

            tmp.DayNr14.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr15.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr16.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr17.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr18.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr19.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr20.DayNrLabelStyle = (Style)newvalue;

            tmp.DayNr21.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr22.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr23.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr24.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr25.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr26.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr27.DayNrLabelStyle = (Style)newvalue;

            tmp.DayNr28.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr29.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr30.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr31.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr32.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr33.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr34.DayNrLabelStyle = (Style)newvalue;

            tmp.DayNr35.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr36.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr37.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr38.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr39.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr40.DayNrLabelStyle = (Style)newvalue;
            tmp.DayNr41.DayNrLabelStyle = (Style)newvalue;

        }

        public Style WeekNrLabelStyle
        {
            get => (Style)GetValue(WeekNrLabelStyleProperty);
            set
            {
                if (WeekNrLabelStyle != value)
                {
                    SetValue(WeekNrLabelStyleProperty, value);
                }
            }
        }
        /// <summary>
        /// Styles all six week-number labels, including the two whose visibility is bound.
        /// </summary>
        private static void WeekNrLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            tmp.WeekNr1.Style = (Style)newvalue;
            tmp.WeekNr2.Style = (Style)newvalue;
            tmp.WeekNr3.Style = (Style)newvalue;
            tmp.WeekNr4.Style = (Style)newvalue;
            tmp.WeekNr5.Style = (Style)newvalue;
            tmp.WeekNr6.Style = (Style)newvalue;
        }

        /// <summary>
        /// One style serves both the month title and the year title.
        /// </summary>
        private static void MonthLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            tmp.MonthTitleCtl.Style = (Style)newvalue;
            tmp.YearTitleCtl.Style = (Style)newvalue;
        }
        public Style MonthLabelStyle
        {
            get => (Style)GetValue(MonthLabelStyleProperty);
            set
            {
                if (MonthLabelStyle != value)
                {
                    SetValue(MonthLabelStyleProperty, value);
                }
            }
        }

        private static void PreviousMonthLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
        }
        public Style PreviousMonthLabelStyle
        {
            get => (Style)GetValue(PreviousMonthLabelStyleProperty);
            set
            {
                if (PreviousMonthLabelStyle != value)
                {
                    SetValue(PreviousMonthLabelStyleProperty, value);
                }
            }
        }
        public Style NextMonthLabelStyle
        {
            get => (Style)GetValue(NextMonthLabelStyleProperty);
            set
            {
                if (NextMonthLabelStyle != value)
                {
                    SetValue(NextMonthLabelStyleProperty, value);
                }
            }
        }

        //Models
        public ICommand SelectedDateChangedCommand
        {
            // Receives the selection. Code in this class executes it with a tapped cell's
            // BindingContext, a day model from SelectCommand, or null from DateTapped.
            get { return (ICommand)GetValue(SelectedDateChangedCommandProperty); }
            set { SetValue(SelectedDateChangedCommandProperty, value); }
        }
        #endregion

        //Reactive properties
        public TmCalendarSheetMonthModel Month { get => (TmCalendarSheetMonthModel)GetValue(MonthProperty);
            // No code in this class links Month to BindingContext, and all grid bindings read from
            // BindingContext.
            set => SetValue(MonthProperty, value);
        }

        /// <summary>
        /// No code in this class writes SelectedDate; taps only run SelectedDateChangedCommand.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }
        private static void HandleSelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        // TmDateDayCell
        public int DayTemplateWidth
        {
            get => (int)GetValue(DayTemplateWidthProperty);
            set => SetValue(DayTemplateWidthProperty, value);
        }

        private static void DayTemplateWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
        }

        public int DayTemplateHeight
        {
            get => (int)GetValue(DayTemplateHeightProperty);
            set => SetValue(DayTemplateHeightProperty, value);
        }
        private static void DayTemplateHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
        }

        /// <summary>
        /// Runs the selection command with null as its parameter, so a handler cannot rely on
        /// getting a day from this path.
        /// </summary>
        private void DateTapped(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedDateChangedCommand != null)
                SelectedDateChangedCommand.Execute(null);
        }
        public ICommand SelectCommand
        {
            // Every read builds a new RelayCommand that forwards its day model to
            // SelectedDateChangedCommand.
            get { return new RelayCommand<TmCalendarSheetDayModel>(SelectDayAsync); }
        }

        /// <summary>
        /// Runs synchronously and does nothing when no selection command is set.
        /// </summary>
        private void SelectDayAsync(TmCalendarSheetDayModel obj)
        {
            SelectedDateChangedCommand?.Execute(obj);
        }

        /// <summary>
        /// Tap handler shared by all 42 day cells.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
        {
            // The as cast gives null for any other sender, and that sender is then ignored.
            var tmp = sender as TmDateDayCell;
            // Passes the cell's BindingContext, not its bound DayItem, as the command parameter.
            if (tmp != null)
                SelectedDateChangedCommand?.Execute(tmp.BindingContext);
        }
    }
}
