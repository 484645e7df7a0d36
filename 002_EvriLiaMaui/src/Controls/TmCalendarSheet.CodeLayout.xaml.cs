/*
 * Builds a month calendar sheet in code. It lays out a grid with month and year titles, seven
 * weekday headers, six week-number labels and 42 tappable day cells, each bound by index into a
 * Days list on the binding context. SetData requires exactly 42 items, hands them with the year to
 * MonthModel, and restores the selection by Id. A tap clears the old item's selected flag and
 * assigns SelectedDayItem. That setter marks the new item, raises a property change and fires
 * OnSelectedDayCellChanged.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Controls;

public partial class TmCalendarSheet : ContentView
{
    /// <summary>
    /// Raised only from the SelectedDayItem setter, so selections restored by SetData do not fire
    /// it.
    /// </summary>
    public event EventHandler<SelectedDayCellChangedEventArgs>? OnSelectedDayCellChanged;

    /// <summary>
    /// SetData writes this field directly, skipping the setter, so no IsSelectedDate flag and no
    /// event.
    /// </summary>
    private ITmCalendarSheetDayModel? _selectedItem;

    private TmCalendarSheet CtlTmCalendarSheet;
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
    private Label WeekNr1;
    private Label WeekNr2;
    private Label WeekNr3;
    private Label WeekNr4;
    private Label WeekNr5;
    private Label WeekNr6;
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
        // Must run first: it creates every control field and sets Content to the grid.
        InitializeComponent();

        BackgroundColor = AppColors.PageBackgroundColor;
    }

    #region == Layout ==
    /// <summary>
    /// Grid layout: row 0 holds the titles, row 1 the weekday headers and rows 2 to 7 the weeks.
    /// Column 0 holds week numbers and columns 1 to 7 the days. The helpers add to DayGridCtl, so
    /// it must exist before they are called.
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

    /// <summary>
    /// Columns start at 1 because column 0 is the week-number column, so Monday lands in column 1.
    /// </summary>
    private Label CreateWeekDayLabel(int column, string text)
    {
        var label = new Label { Text = text };
        Grid.SetRow(label, 1);
        Grid.SetColumn(label, column);
        label.SetBinding(VisualElement.WidthRequestProperty, "ItemWith");
        DayGridCtl.Children.Add(label);
        return label;
    }

    /// <summary>
    /// For week 4 the label sits in row 6 and shows Days[28].WeekNr, the first day of that week.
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
        label.SetBinding(Label.TextProperty, $"Days[{week * 7}].WeekNr");
        DayGridCtl.Children.Add(label);
        return label;
    }

    /// <summary>
    /// For index 9 the cell goes to row 9 / 7 + 2 = 3 and column 9 % 7 + 1 = 3. Every cell gets its
    /// own recognizer but shares one handler.
    /// </summary>
    private TmDateDayCell CreateDayCell(int index)
    {
        var cell = new TmDateDayCell();
        Grid.SetRow(cell, index / 7 + 2);
        Grid.SetColumn(cell, index % 7 + 1);
        cell.SetBinding(TmDateDayCell.DayItemProperty, $"Days[{index}]");

        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += TapGestureRecognizer_OnTapped;
        cell.GestureRecognizers.Add(tapGestureRecognizer);

        DayGridCtl.Children.Add(cell);
        return cell;
    }
    #endregion
    
    #region == Public Methods ==
    /* **********************************************
     * SetData
     * 
     * Set data for TmCalendarSheet given one mandatory and two optional parameters
     *      -> List of items (ITmCalendarSheetDayModel). Mandatory
     *          42 items, six weeks of seven days, including padding days outside the month.
     *      -> Year (string). Optional. 
     *          Shown in the upper right corner.
     *      -> SelectedItem (ITmCalendarSheetDayModel). Optional.
     *          Matched by Id against the items.
     * **********************************************/
    public void SetData(List<ITmCalendarSheetDayModel> items, string? year = null, ITmCalendarSheetDayModel? selectedItem = null)
    {
        // Exactly 42 are needed because the cells bind Days[0] through Days[41].
        if(items.Count != 42) throw new ArgumentOutOfRangeException(nameof(items), $"Calendar sheet needs 42 calendar items including padding, currently {items.Count}");
        
        MonthModel.SetMonthData(items, year);
        
        // Select item...
        if(selectedItem != null)
        {
            // The stored item is the match from items, not the passed object; with no Id match it
            // becomes null.
            _selectedItem = items.FirstOrDefault(x => x.Id == selectedItem.Id);
        }

        // With no selectedItem passed, an earlier selection is kept and still re-notified.
        if (_selectedItem != null || selectedItem != null)
        {
            // Notify bindings of the selected item.
            OnPropertyChanged(nameof(SelectedDayItem));
        }
       
    }
    #endregion

    #region == Tap Events ==
    private void TapGestureRecognizer_OnTapped(object? sender, TappedEventArgs e)
    {
        // The previous item is unflagged first; tapping it again leaves it flagged, since the
        // setter then does nothing.
        if (SelectedDayItem != null && (sender as View)?.BindingContext != SelectedDayItem)
            SelectedDayItem.IsSelectedDate = false;
        
        // Only a view whose BindingContext is a day model changes the selection.
        if (sender is View { BindingContext: ITmCalendarSheetDayModel dayItem })
        {
            SelectedDayItem = dayItem;
        }
    }
    #endregion
    
    #region == Automatic List Updates ==
    public ITmCalendarSheetDayModel? SelectedDayItem 
    { 
        get => _selectedItem;
        set
        {
            // The comparison is by reference, so assigning the same item flags nothing, notifies
            // nothing and fires no event.
            if (_selectedItem != value)
            {
                _selectedItem = value;
                if (_selectedItem != null)
                    _selectedItem.IsSelectedDate = true;
                
                OnPropertyChanged();

                // The event args carry the newly selected item.
                if (OnSelectedDayCellChanged != null)
                    OnSelectedDayCellChanged?
                        .Invoke(this, new SelectedDayCellChangedEventArgs(_selectedItem));
                
            }
        }
    }
    #endregion
}
