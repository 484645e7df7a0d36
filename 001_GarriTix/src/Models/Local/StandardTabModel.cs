/*
 * Tab item whose text and frame colors are computed from IsSelected rather than stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

public class StandardTabModel : ObservableObject
{
    private bool isSelected;
    private string name = "";
    private int scope;

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    public int Scope
    {
        get => scope;
        set => SetProperty(ref scope, value);
    }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Both color properties depend on IsSelected, so their changes are raised after it.
            SetProperty(ref isSelected, value);
            OnPropertyChanged(nameof(TextColor));
            OnPropertyChanged(nameof(FrameBackgroundColor));
        }
    }
    public Color TextColor { get
        {
            return IsSelected ? AppColors.WhiteColor : AppColors.Primary500Color;
        }
    }

      public Color FrameBackgroundColor
    {
        get
        {
            return IsSelected ? AppColors.Primary500Color : AppColors.TransparentColor;
        }
    }

}
