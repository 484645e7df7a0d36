/*
 * Gives the game page fixed image names, each built from one resource prefix. The view model holds
 * no game state and passes its services to the base view model unchanged.
 */
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.DiaperGame;

/// <summary>
/// The diaper game page's images: embedded image names, shown through TmStringToImageSourceConverter.
/// </summary>
public class GamePageViewModel(
    IDialogService dialogService,
    IAnalyticsService analyticsService,
    IInternetConnectionHelper internetConnectionHelper,
    ILogService logService,
    IPlatformFunctions platformFunctions
) : BaseViewModel(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
{
    /// <summary>
    /// Each name is this prefix joined directly to a file name, so the trailing dot must stay.
    /// BkgImage1, for example, is the prefix followed by game_background1.png.
    /// </summary>
    private const string Images = "GarriTix.Resources.EmbeddedImages.";

    public string BkgImage1 => Images + "game_background1.png";
    public string BkgImage2 => Images + "game_background2.png";
    public string OpenTouch1Image => Images + "game_open_touch1.png";
    public string OpenTouch2Image => Images + "game_open_touch2.png";
    public string OpenTouch3Image => Images + "game_open_touch3.png";
    public string OpenComfort1Image => Images + "game_open_comfort1.png";
    public string OpenComfort2Image => Images + "game_open_comfort2.png";
    public string OpenComfort3Image => Images + "game_open_comfort3.png";
    public string PantsTouch3Image => Images + "game_pants_touch3.png";
    public string PantsTouch4Image => Images + "game_pants_touch4.png";
    public string PantsUpAndGo3Image => Images + "game_pants_upandgo3.png";
    public string PantsUpAndGo4Image => Images + "game_pants_upandgo4.png";
    public string GoLeftImage => Images + "game_go_left.png";
    public string GoRightImage => Images + "game_go_right.png";
}
