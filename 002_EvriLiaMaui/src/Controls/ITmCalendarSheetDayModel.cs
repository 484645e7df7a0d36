/*
 * Describes one calendar-sheet day: its number, date, optional text and week label, visibility and
 * data flags, and two Maui group colors.
 */
using Microsoft.Maui.Graphics;

namespace EvriLia.Maui.Controls;

public interface ITmCalendarSheetDayModel {
    public int Day { get; set; }
    public DateOnly Date { get; set; }
    public string? Text { get; set; }
    public string? WeekNr { get; set; }
    public bool IsVisible { get; set; } 
    public bool HasData { get; set; }
    public Color GroupStrokeColor { get; set; }
    public Color GroupBackgroundColor { get; set; }
}
