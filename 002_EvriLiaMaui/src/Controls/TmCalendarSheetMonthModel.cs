/*
 * Bindable month model that holds its day cells and derives short month and year titles from Date.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvriLia.Maui.Controls;

public partial class TmCalendarSheetMonthModel : ObservableObject
{
    [ObservableProperty]
    private int itemWith;

    public string MonthTitle
    {
        get
        {
            // Takes the first three characters of the full month name in the current culture, so
            // "January" becomes "Jan"; the converter then uppercases the first letter.
            var month = Date.ToString("MMMM")[..3];
            return (new TextCaseConverter().ConvertFrom(month, TextCaseType.FirstUpper, null) as string)!;
        }
    }
    public string YearTitle => Date.ToString("yyyy");

    [ObservableProperty]
    private DateTime date;

    [ObservableProperty]
    private string text = "";

    [ObservableProperty]
    private ObservableCollection<ITmCalendarSheetDayModel> days = [];
}
