/*
 * Backs the weight and height intro page for a member with no active children. It supplies fixed
 * localized titles, embedded image resource names, and a command that navigates to ChildView. Each
 * time the page appears it checks the member's details. Once there are active children, it
 * navigates on to WeightHeightView and calls RemovePreviousPage, so returning after adding a child
 * skips this intro.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightIntroNoKidsViewModel : BaseViewModel
{
    private readonly IMemberService memberService;
    private string _mainTitle = "";
    private string _subTitle = "";

    public WeightHeightIntroNoKidsViewModel(IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.memberService = memberService;
        MainTitle = AppResources.Follow_Your_Childs_Length_And_Weight_Curves;
        SubTitle =
            AppResources
                .Add_Your_Children_To_The_GarriTix_And_Follow_How_The_Childrens_Weight_And_Height_Develop;
        ShowNavbarBackButton = true;
    }

    /// <summary>
    /// Each name is "GarriTix" followed by the embedded-resource path, as built by nameof.
    /// </summary>
    public string StarGoldImage => nameof(GarriTix) + ".Resources.EmbeddedImages.star_gold.png";

    public string MovieStripPrimaryDark =>
        nameof(GarriTix) + ".Resources.EmbeddedImages.movie_strip_primary_dark.png";

    public string WeightHeightChartExamplePrimaryLightImage =>
        nameof(GarriTix) + ".Resources.EmbeddedImages.weight_height_chart_example_primary_light.png";

    /// <summary>
    /// The check runs on every appearance, not only the first. base.OnAppearingAsync is not called
    /// here.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        if (memberService.GetUserDetails().HasActiveChildren())
        {
            await GoToAsync("WeightHeightView");
            // The navigation is awaited before RemovePreviousPage runs.
            RemovePreviousPage();
        }
    }


    /// <summary>
    /// A new Command is created on each read of this property.
    /// </summary>
    public ICommand AddChildCommand => new Command(async () => await AddChildAsync());

    private async Task AddChildAsync()
    {
        await GoToAsync("ChildView");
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
