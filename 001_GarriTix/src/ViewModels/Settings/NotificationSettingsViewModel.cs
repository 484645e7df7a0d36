/*
 * Loads the member's notification settings from the server each time the page appears, but only
 * while the device reports it is registered for notifications. If that check throws, notifications
 * are treated as allowed, so the settings still load. SaveCommand sends the edited settings back
 * and navigates back on success; GoToSettingsCommand opens the system settings for the app, and
 * the permission is read again on the next appearance.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class NotificationSettingsViewModel : BaseViewModel
{
    private readonly INotificationService notificationService;
    private readonly IClubAppSettings clubAppSettings;
    private readonly IInAppNotificationService inAppNotificationService;
    private bool _notificationsAllowed;

    private NotificationSettings _notificationSettings = new();

    public NotificationSettingsViewModel(INotificationService notificationService,
        IClubAppSettings clubAppSettings,
        IInAppNotificationService inAppNotificationService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) :
        base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.notificationService = notificationService;
        this.clubAppSettings = clubAppSettings;
        this.inAppNotificationService = inAppNotificationService;
    }

    public override async Task OnAppearingAsync()
    {
        try
        {
            NotificationsAllowed = notificationService.IsRegisteredForNotifications();
        }
        catch (Exception)
        {
            NotificationsAllowed = true;
        }

        if (NotificationsAllowed)
        {
            await LoadSetting();
        }
        await base.OnAppearingAsync();
    }

    public ICommand SaveCommand => new Command(async () => await SaveAsync());
    public ICommand GoToSettingsCommand => new Command(GoToSettings);

    public NotificationSettings NotificationSettings
    {
        get => _notificationSettings;
        private set => SetProperty(ref _notificationSettings, value);
    }

    public bool NotificationsAllowed
    {
        get => _notificationsAllowed;
        set => SetProperty(ref _notificationsAllowed, value);
    }

    private void GoToSettings()
    {
        AppInfo.ShowSettingsUI();
    }

    /// <summary>
    /// IsRefreshing doubles as a re-entry guard, so a tap during a save or load returns at once.
    /// Only settings with a non-zero GbwUserId are sent; otherwise the flag is cleared and the page
    /// stays open. A failed save keeps the page open and shows the server's error.
    /// </summary>
    private async Task SaveAsync()
    {
        if (IsRefreshing)
            return;

        IsRefreshing = true;

        if (NotificationSettings.GbwUserId != 0)
        {
            var result = await clubAppSettings.SetNotificationSettings(NotificationSettings);
            if (!result.WasSuccessful)
            {
                IsRefreshing = false;
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                return;
            }

            IsRefreshing = false;
            await GoBack();
        }
        else
        {
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Replaces NotificationSettings only on a successful result with a model, so a failure keeps
    /// the previous or initial instance. IsRefreshing stays set during the call, which makes
    /// SaveAsync ignore taps meanwhile. It returns true in every case.
    /// </summary>
    private async Task<bool> LoadSetting()
    {
        IsRefreshing = true;

        var result = await clubAppSettings.GetNotificationSettings();
        if (result != null && result.WasSuccessful && result.Model != null)
        {
            NotificationSettings = result.Model;
        }
        else
        {
            await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
        }
        IsRefreshing = false;

        return true;
    }
}
