/*
 * Handles the popup that follows a thumbs-up, asking for a store review now or later. On iOS it
 * requests the in-app review prompt; on other platforms it opens the store page for the app's
 * package name. Rating prompts are turned off only where store review is supported, while the
 * analytics event and the close happen in every case.
 */
using System.Windows.Input;
using GarriTix.Services;
using Plugin.StoreReview;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.AppRating;

public class AppRatingThumbsUpPopupViewModel : BaseViewModel
{
    readonly IAnalyticsService analyticsService;
    readonly ISettingsService settingsService;

    public AppRatingThumbsUpPopupViewModel(ISettingsService settingsService, IDialogService dialogService,
        IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        this.settingsService = settingsService;
        this.analyticsService = analyticsService;
        ReviewCommand = new Command(async () => { await ReviewAsync(); });
        LaterCommand = new Command(async () => { await LaterAsync(); });
    }

    public ICommand ReviewCommand { get; set; }
    public ICommand LaterCommand { get; set; }

    async Task ReviewAsync()
    {
        if (CrossStoreReview.IsSupported)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await CrossStoreReview.Current.RequestReview(false);
            }
            else
            {
                var appPackageName = AppInfo.PackageName;
                // This call is not awaited, unlike the iOS request.
                CrossStoreReview.Current.OpenStoreReviewPage(appPackageName);
            }


            // On devices without store review support AllowAskForRating stays set, so the prompt
            // can appear again.
            settingsService.AllowAskForRating = false;
        }


        analyticsService.LogEvent("AppRatings", "RatingAction", "LeaveRating");
        await RemoveModalPageAsync();
    }

    async Task LaterAsync()
    {
        await RemoveModalPageAsync();
    }
}
