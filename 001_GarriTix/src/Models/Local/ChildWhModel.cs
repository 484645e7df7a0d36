/*
 * Extends ChildModel with its own selection flag, profile image URL, measurements and age text;
 * only IsSelected notifies.
 */
using GarriTix.Models.Local;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

public class ChildWhModel(): ChildModel
{
    private bool isSelected;

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            SetProperty(ref isSelected, value, nameof(IsSelected));
            // Reads the field after SetProperty, so the color follows the new value;
            // FrameBackgroundColor is left unchanged.
            TextColor = isSelected ? AppColors.WhiteColor : AppColors.Primary500Color;
        }
    }

    public string ProfileImageUrl { get; set; } = "";
    public MeasurementResponse Measurements { get; set; } = new();
    public string ChildAge { get; set; } = "";

}
