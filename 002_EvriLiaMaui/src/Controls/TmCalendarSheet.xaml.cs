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


namespace EvriLia.Maui.Controls
{
    public partial class TmCalendarSheet : ContentView
    {
        public TmCalendarSheet()
        {
            // Must run before the grid setup below, because DayGridCtl is created by the XAML load
            // and is null until then.
            InitializeComponent();

            // Converts the screen width from pixels to device-independent units, takes off 54 and
            // splits the rest over seven day columns. For example, 1080 px at density 2.75 gives
            // 392.7 − 54 = 338.7, and 338.7 / 7 ≈ 48.4, which Convert.ToInt32 rounds to 48. The
            // width is read only once, here, so later changes in display size do not resize the
            // columns.
            int tmpColWidth = Convert.ToInt32(((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 54) / 7);
            // Eight columns: a fixed 20-unit first column, then seven equal day columns of the
            // computed width.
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
            // The first and last rows are zero-weight star rows. Between them sit a 20-unit row
            // and five fixed 68-unit rows.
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

        #region Style Properties
        // Default and fallback control style
        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }
        /// <summary>
        /// The style goes to the inner CtlTmCalendarSheet element, not to this ContentView, so the
        /// view's own Style stays separate.
        /// </summary>
        private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast throws if the callback is ever registered on a property of another type.
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            ((StyleableElement)tmp.CtlTmCalendarSheet).Style = (Style)newValue;
        }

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
                // Only calls that go through this setter are filtered by this check. Bindings and
                // XAML call SetValue directly, and BindableObject does not raise the changed
                // callback for an equal value anyway.
                if (WeekDayLabelStyle != value)
                {
                    SetValue(WeekDayLabelStyleProperty, value);
                }
            }
        }
        private static void WeekDayLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;

            // One Style instance is shared by all seven weekday labels, so it must suit each of
            // them.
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
        private static void DayNrLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            // Forty-two day cells, numbered 0 to 41, each get the style through their own
            // DayNrLabelStyle property rather than Style. A cell added to the grid gets no style
            // unless it is also listed here.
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
        private static void WeekNrLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            TmCalendarSheet tmp = (TmCalendarSheet)bindable;
            // One week-number label for each of six rows. Adding a row means adding a label here
            // too.
            tmp.WeekNr1.Style = (Style)newvalue;
            tmp.WeekNr2.Style = (Style)newvalue;
            tmp.WeekNr3.Style = (Style)newvalue;
            tmp.WeekNr4.Style = (Style)newvalue;
            tmp.WeekNr5.Style = (Style)newvalue;
            tmp.WeekNr6.Style = (Style)newvalue;
        }

        /// <summary>
        /// Month and year titles always share the same style.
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
            get { return (ICommand)GetValue(SelectedDateChangedCommandProperty); }
            set { SetValue(SelectedDateChangedCommandProperty, value); }
        }
        #endregion

        //Reactive properties
        public TmCalendarSheetMonthModel Month { get => (TmCalendarSheetMonthModel)GetValue(MonthProperty);
            set => SetValue(MonthProperty, value);
        }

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

        private void DateTapped(object sender, SelectionChangedEventArgs e)
        {
            // The command runs with a null parameter here, so its handler must accept null.
            if (SelectedDateChangedCommand != null)
                SelectedDateChangedCommand.Execute(null);
        }
        public ICommand SelectCommand
        {
            // Each read builds a new RelayCommand, so two reads never return the same instance.
            get { return new RelayCommand<TmCalendarSheetDayModel>(SelectDayAsync); }
        }

        private void SelectDayAsync(TmCalendarSheetDayModel obj)
        {
            // Forwards the day model unchanged. Nothing happens when no command is bound.
            SelectedDateChangedCommand?.Execute(obj);
        }

        private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
        {
            // Taps from any sender other than a TmDateDayCell are ignored. The cell's
            // BindingContext is passed on as it is, without a type check.
            var tmp = sender as TmDateDayCell;
            if (tmp != null)
                SelectedDateChangedCommand?.Execute(tmp.BindingContext);
        }
    }
}
