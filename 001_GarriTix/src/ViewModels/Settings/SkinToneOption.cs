/*
 * An observable item for one skin-tone choice. IsSelected and ItemMidBackgroundColor raise change
 * notifications through ObservableObject, while the tone, label and image path are plain
 * properties set once when the option is built. Selection state and colour are set together by
 * SelectSkinToneViewModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;
using Color = Microsoft.Maui.Graphics.Color;

namespace GarriTix.ViewModels.Settings;

public class SkinToneOption(): ObservableObject
{
    public SkinTone SkinTone { get; set; }
    public string Text { get; set; } = "";
    public string EmbeddedResource { get; set; } = "";

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value);
    }
    
    /// <summary>
    /// Starts white, the same colour the view model uses for unselected options.
    /// </summary>
    private Color _itemMidBackgroundColor = AppColors.WhiteColor;
    public Color ItemMidBackgroundColor
    {
        get => _itemMidBackgroundColor;
        set => SetProperty(ref _itemMidBackgroundColor, value);
    }
}
