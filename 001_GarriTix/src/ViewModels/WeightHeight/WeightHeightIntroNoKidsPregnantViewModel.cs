/*
 * Provides the titles and embedded image resource names for the weight and height intro page shown
 * during a pregnancy. The titles are set once from localized resources in the constructor, and the
 * page shows a back button.
 */
using GarriTix.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightIntroNoKidsPregnantViewModel : BaseViewModel
{
    private string _mainTitle = "";
    private string _subTitle = "";

    public WeightHeightIntroNoKidsPregnantViewModel(IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        MainTitle = AppResources.We_See_That_You_Are_Still_Pregnant;
        SubTitle =
            AppResources
                .Soon_You_Will_Be_Able_To_Fill_In_The_Weight_And_Length_More;
        ShowNavbarBackButton = true;
    }

    /// <summary>
    /// nameof(GarriTix) gives "GarriTix", so this evaluates to
    /// "GarriTix.Resources.EmbeddedImages.movie_strip_primary_dark.png", the full name of an
    /// embedded image resource; the next property is built the same way.
    /// </summary>
    public string MovieStripPrimaryDark =>
        nameof(GarriTix) + ".Resources.EmbeddedImages.movie_strip_primary_dark.png";

    public string BackgroundPlatePrimaryDark =>
        nameof(GarriTix) + ".Resources.EmbeddedImages.background_plate_primary_dark.png";

    public string MainTitle
    {
        get => _mainTitle;
        set => SetProperty(ref _mainTitle, value);
    }

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }
}
