/*
 * Holds one day cell of a date picker sheet as an observable model, where setting IsSelected
 * recolors its background and stroke.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls
{
    public partial class TmDatePickerSheetDayModel : ObservableObject
    {
        [ObservableProperty] private DateOnly date;
        [ObservableProperty] private string text = "";
        [ObservableProperty] private int itemWith;
        [ObservableProperty] private int itemHeight;
        /// <summary>
        /// These defaults match the unselected colors that OnIsSelectedChanged sets back.
        /// </summary>
        [ObservableProperty] private Color isSelectedBackgroundColor = AppColors.WhiteColor;
        [ObservableProperty] private Color isSelectedStrokeColor = AppColors.Primary400Color;

        [ObservableProperty]
        private bool isSelected;
        /// <summary>
        /// Runs from the generated IsSelected setter only when the value actually changes.
        /// </summary>
        partial void OnIsSelectedChanged(bool value)
        {
            IsSelectedBackgroundColor = value ? AppColors.Primary500Color : AppColors.WhiteColor;
            IsSelectedStrokeColor = value ? AppColors.Primary500Color : AppColors.Primary400Color;
        }
    }
}
