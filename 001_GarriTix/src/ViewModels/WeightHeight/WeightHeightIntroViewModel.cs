/*
 * Backs the first weight and height intro page. Its titles are localized and set in the
 * constructor. MoveOnCommand clears the ShowWeightHeightIntro setting and then routes to one of
 * three pages based on the member's children and pregnancy. Each branch awaits the navigation and
 * then calls RemovePreviousPage.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using Plugin.StoreReview;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightIntroViewModel : BaseViewModel
{
    private readonly ISettingsService settingsService;
    private readonly IMemberService memberService;
    private string _mainTitle = "";
    private string _subTitle = "";

    public WeightHeightIntroViewModel(ISettingsService settingsService,
        IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.settingsService = settingsService;
        this.memberService = memberService;
        MainTitle = AppResources.Follow_Your_Childs_Length_And_Weight_Curves;
        SubTitle =
            AppResources
                .Fill_In_Weight_And_Length_And_Check_Out_how_Your_Child_Is_developing;
    }

    /// <summary>
    /// A new Command is created on each read of this property.
    /// </summary>
    public ICommand MoveOnCommand => new Command(async () => await MoveOnAsync());

    private async Task MoveOnAsync()
    {
        // The setting is cleared first, before any of the routing checks run.
        settingsService.ShowWeightHeightIntro = false;

        // The checks run in a fixed order: no active children and no pregnancy goes to the no-kids
        // intro, a pregnancy only goes to the pregnant intro, and any other case goes to
        // WeightHeightView. GetUserDetails is called again for each check, and HasOnlyPregnancy
        // also receives the details as its argument.
        if (memberService.GetUserDetails().HasNoActiveChildrenOrPregnancy())
        {
            await GoToAsync("WeightHeightIntroNoKidsView");
            RemovePreviousPage();
        }
        else if (memberService.GetUserDetails().HasOnlyPregnancy(memberService.GetUserDetails()))
        {
            await GoToAsync("WeightHeightIntroNoKidsPregnantView");
            RemovePreviousPage();
        }
        else
        {
            // This is the fallback for every member who passes neither check above, which covers
            // anyone with an active child.
            await GoToAsync("WeightHeightView");
            RemovePreviousPage();
        }
    }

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
