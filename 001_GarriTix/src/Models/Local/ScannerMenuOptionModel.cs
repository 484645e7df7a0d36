/*
 * Menu option that sets its own localized Name from the chosen option type.
 */
using GarriTix.Resources.Translations;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;
#nullable disable
public class ScannerMenuOptionModel : SelectableItemModel
{
    private ScannerMenuOptionType menuOption;

    public ScannerMenuOptionType MenuOption
    {
        get => menuOption;
        set
        {
            SetProperty(ref menuOption, value);
            // Runs on every set, even when the value did not change; values without a case leave
            // Name unchanged.
            switch (menuOption)
            {
                case ScannerMenuOptionType.Overview:
                    Name = AppResources.Overview; 
                    break;
                case ScannerMenuOptionType.MyPoints:
                    Name = AppResources.Your_Points;
                    break;
                case ScannerMenuOptionType.PointShop:
                    Name = AppResources.Points_Shop;
                    break;
            }


        }
    }


}
