/*
 * Holds one due-date method for binding: its picker item, prompt titles and second-argument
 * choices. Strings and the list default to empty values rather than null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Models;

namespace GarriTix.Services;

public class DueDateCalculationMethod : ObservableObject
{
    public PickerItem CalculationMethod { get; init; } = new();
    public string MethodTitle { get; set; } = "";
    public string CalculateDateTitle { get; set; } = "";
    public string CalculateArgumentTwoTitle { get; set; } = "";
    public List<PickerItem> CalculateArgumentTwoList { get; set; } = new();
}
