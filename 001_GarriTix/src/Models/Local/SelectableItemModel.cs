/*
 * Base for menu and list items with a name and two colors that switch together on selection; all
 * three notify bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

public class SelectableItemModel : ObservableObject
{
    private string _name = "";
    private Color _textColor = AppColors.Primary500Color;
    private Color _frameBackgroundColor = AppColors.PageBackgroundColor;

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }
    public Color TextColor
    {
        get => _textColor;
        set => SetProperty(ref _textColor, value);
    }
    public Color FrameBackgroundColor
    {
        get => _frameBackgroundColor;
        set => SetProperty(ref _frameBackgroundColor, value);
    }


    /// <summary>
    /// Selected gives white text on a primary frame, otherwise primary text on the page background;
    /// callers pick the state.
    /// </summary>
    public void SetMenuColor(bool isSelected)
    {
        if (isSelected)
        {
            TextColor = AppColors.WhiteColor;
            FrameBackgroundColor = AppColors.Primary500Color;
        }
        else
        {
            TextColor = AppColors.Primary500Color;
            FrameBackgroundColor = AppColors.PageBackgroundColor;
        }
    }
}
