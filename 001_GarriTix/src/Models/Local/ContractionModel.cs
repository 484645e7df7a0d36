/*
 * Row model for a contraction list: start, duration and interval are held as preformatted strings
 * beside the raw start and stop DateTimes. Interval, selected image, edit mode and cell background
 * notify bindings on change. The other properties are plain, so changing them after binding does
 * not refresh the UI.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

#nullable disable
public class ContractionModel : ObservableObject
{
    private Color _backgroundColorCell = AppColors.WhiteColor;
    private string _interval = "";
    private string _selectedImageSource = "";
    private bool _isEditModeOn;

    public int GbwUserId { get; set; }
    public string StartTime { get; set; } = "";
    public string Duration { get; set; } = "";
    public string Interval
    {
        get => _interval;
        set => SetProperty(ref _interval, value);
    }
    public DateTime StartDateTime { get; set; }
    public DateTime StopDateTime { get; set; }

    public string SelectedImageSource
    {
        get => _selectedImageSource;
        set => SetProperty(ref _selectedImageSource, value);
    }

    public bool IsEditModeOn
    {
        get => _isEditModeOn;
        set => SetProperty(ref _isEditModeOn, value);
    }

    /// <summary>
    /// Plain property; a change after binding needs the row rebuilt to show.
    /// </summary>
    public GridLength ImageColoumnWidth { get; set; }

    public Color BackgroundColorCell
    {
        get => _backgroundColorCell;
        set => SetProperty(ref _backgroundColorCell, value);
    }

}
