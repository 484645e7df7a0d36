/*
 * Drives the first rating popup, which asks for a thumbs up or down. Each choice logs an
 * "AppRatings" event and highlights the pressed button by swapping its colors. It then closes this
 * modal and, depending on the choice and platform, opens a follow-up popup resolved through
 * ServiceHelper. Close only dismisses the popup and logs nothing.
 */
using System.Windows.Input;
using GarriTix.Services;
using GarriTix.Views.AppRating;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.AppRating;

public class AppRatingPopupViewModel : BaseViewModel
{
    readonly IAnalyticsService analyticsService;
    readonly ISettingsService settingsService;

    public AppRatingPopupViewModel(ISettingsService settingsService,
        IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) : base(
        dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.settingsService = settingsService;
        this.analyticsService = analyticsService;
        // The async lambdas run as async void, so the command returns before the work finishes.
        ThumbsDownCommand = new Command(async () => { await ThumbsDownAsync(); });
        ThumbsUpCommand = new Command(async () => { await ThumbsUpAsync(); });
        CloseCommand = new Command(async () => { await CloseAsync(); });
    }

    public ICommand ThumbsDownCommand { get; set; }
    public ICommand ThumbsUpCommand { get; set; }
    public ICommand CloseCommand { get; set; }

    /// <summary>
    /// Both buttons start with a light background and dark foreground; pressing one switches it to
    /// dark background and white foreground.
    /// </summary>
    Color _thumbsDownBackgroundColor = AppColors.Primary100Color;

    public Color ThumbsDownBackgroundColor
    {
        get => _thumbsDownBackgroundColor;
        set => SetProperty(ref _thumbsDownBackgroundColor, value);
    }

    Color _thumbsUpBackgroundColor = AppColors.Primary100Color;

    public Color ThumbsUpBackgroundColor
    {
        get => _thumbsUpBackgroundColor;
        set => SetProperty(ref _thumbsUpBackgroundColor, value);
    }

    Color _thumbsDownForegroundColor = AppColors.Primary500Color;

    public Color ThumbsDownForegroundColor
    {
        get => _thumbsDownForegroundColor;
        set => SetProperty(ref _thumbsDownForegroundColor, value);
    }

    Color _thumbsUpForegroundColor = AppColors.Primary500Color;

    public Color ThumbsUpForegroundColor
    {
        get => _thumbsUpForegroundColor;
        set => SetProperty(ref _thumbsUpForegroundColor, value);
    }

    async Task ThumbsDownAsync()
    {
        analyticsService.LogEvent("AppRatings", "RatingAction", "ThumbsDown");
        ThumbsDownBackgroundColor = AppColors.Primary500Color;
        ThumbsDownForegroundColor = AppColors.WhiteColor;
        // This popup is removed first, so the thumbs-down popup replaces it instead of stacking on
        // top.
        await RemoveModalPageAsync();
        await PushModal(ServiceHelper.GetService<AppRatingThumbsDownPopup>());
    }

    async Task ThumbsUpAsync()
    {
        analyticsService.LogEvent("AppRatings", "RatingAction", "ThumbsUp");
        ThumbsUpBackgroundColor = AppColors.Primary500Color;
        ThumbsUpForegroundColor = AppColors.WhiteColor;
        // On iOS, LikesTheApp is set and the popup closes with no follow-up. On other platforms
        // the thumbs-up popup is pushed to ask for a store review.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            settingsService.LikesTheApp = true;
            await RemoveModalPageAsync();
        }
        else
        {
            await RemoveModalPageAsync();
            await PushModal(ServiceHelper.GetService<AppRatingThumbsUpPopup>());
        }
    }

    async Task CloseAsync()
    {
        await RemoveModalPageAsync();
    }
}
