/*
 * Backs the account management page with two commands that both navigate through the base
 * GoToAsync helper. One opens the change-password page. The other opens the child profile event
 * page and passes the delete-account action as a navigation parameter. The constructor enables the
 * navbar back button.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using GarriTix.Services.ApiService;
using static GarriTix.Services.ApiService.Models.Children;
using System.Windows.Input;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class ManageAccountViewModel : BaseViewModel
{
    private readonly IClubAppMembers clubAppMembers;
    private readonly IClubAppSettings clubAppSettings;


    public ManageAccountViewModel(IClubAppMembers clubAppMembers, IClubAppSettings clubAppSettings,
        IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
        ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        IsLoading = true;
        IsLoading = true;
        ShowNavbarBackButton = true;
        this.clubAppMembers = clubAppMembers;
        this.clubAppSettings = clubAppSettings;
        IsLoading = false;

        IsLoading = false;
    }

    public ICommand ChangePasswordCommand
    {
        get { return new Command(async () => await ShowChangePasswordView()); }
    }

    public ICommand DeleteProfileCommand
    {
        get { return new Command(async () => await ShowDeleteProfileView()); }
    }

    private async Task ShowDeleteProfileView()
    {
        // The delete-account value is passed under the "EventActionEnum" key, so the target page
        // must read a parameter with exactly that name.
        await GoToAsync("ChildProfileEventView", new Dictionary<string, object>
        {
            { "EventActionEnum", EventActionEnum.DeleteAccount }
        });
    }

    private async Task ShowChangePasswordView()
    {
        await GoToAsync("ChangePasswordView");
    }
}
