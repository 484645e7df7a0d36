using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using SkiaSharp.Views.Maui;
using System.Collections.Generic;
using EvriLia.Translations;

namespace EvriLia.Maui.Controls;

public partial class TmCalendarSheet : ContentView
{
    private const int DaysPerWeek = 7;
    private const int FirstLowerDayIndex = 26;
    /// <summary>
    /// Six weeks of seven days give cells 0 to 41.
    /// </summary>
    private const int LastDayIndex = 41;

    // Binds the day cells of the last weeks of the sheet to a TmCalendarSheetMonthModel.
    // The week number labels follow the first day of each week.
    private static void BindLowerDayCells(IList<BindableObject> dayCells, IList<Label> weekNumbers)
    {
        for (var index = FirstLowerDayIndex; index <= LastDayIndex; index++)
        {
            // In 26 to 41, only 28 and 35 start a week, binding week labels 4 and 5. Cells 26 and
            // 27 end week 3 and bind no label.
            if (index % DaysPerWeek == 0)
            {
                var weekNumber = weekNumbers[index / DaysPerWeek];
                weekNumber.SetBinding(VisualElement.IsVisibleProperty, $"Days[{index}].IsVisible");
                weekNumber.SetBinding(Label.TextProperty, $"Days[{index}].WeekNr");
            }

            dayCells[index].SetBinding(BindableObject.BindingContextProperty, $"Days[{index}]");
        }
    }
}
