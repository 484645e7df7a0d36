/*
 * Bindable state for one day cell in a calendar sheet. The CommunityToolkit generator turns each
 * [ObservableProperty] field into a notifying property, and selecting a cell recolors it through
 * the generated change hook.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls;

public partial class TmCalendarSheetDayModel : ObservableObject, ITmCalendarSheetDayModel
{
    /// <summary>
    /// Date is a plain property without change notification, serialized through the DateOnly
    /// converter.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Date { get; set; }

    [ObservableProperty]
    private int day;

    [ObservableProperty]
    private string title = "";
    [ObservableProperty]
    private string weekNr = "";
    [ObservableProperty]
    private string text = "";
    [ObservableProperty]
    private int itemWith;
    [ObservableProperty]
    private Color groupStrokeColor = AppColors.WhiteColor;
    [ObservableProperty]
    private Color groupBackgroundColor = AppColors.BlackColor;
    [ObservableProperty]
    private bool hasData;
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private bool isSelected;

    [ObservableProperty]
    private Color isSelectedBackgroundColor = AppColors.TransparentColor;

    [ObservableProperty]
    private Color isSelectedStrokeColor = AppColors.TransparentColor;

    /// <summary>
    /// Called by the generated IsSelected setter after the value changes. A selected cell gets the
    /// Primary500 stroke and an unselected one the page background.
    /// </summary>
    partial void OnIsSelectedChanged(bool value)
    {
        IsSelectedBackgroundColor = value ? AppColors.PageBackgroundColor : AppColors.PageBackgroundColor;
        IsSelectedStrokeColor = value ? AppColors.Primary500Color : AppColors.PageBackgroundColor;
    }
}
