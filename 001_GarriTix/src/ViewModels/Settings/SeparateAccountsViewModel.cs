/*
 * A view model for the page where a partner splits their account from a shared family. The
 * constructor fills Title and SubTitle from the current user's details, with wording depending on
 * whether the user owns the family. SendRequestCommand calls LeaveFamily for the current family id
 * behind a progress dialog. On success it reloads member details and navigates back; on failure it
 * shows the error. IsLoading blocks a second request while one is running.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class SeparateAccountsViewModel : BaseViewModel
{
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    private bool _agrementChecked = false;
    private string _subTilte = "";

    public SeparateAccountsViewModel(IClubAppSettings clubAppSettings, IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;

        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;

        // Owners and members get different localized templates. Both use the co-parent's first
        // name (null when CoParentDetails is missing) and the family name.
        if (this.memberService.GetUserDetails().IsFamilyOwner())
        {
            Title = string.Format(AppResources.You_Have_A_Partner_Relationship_With_ParnterName_And_Are_The_Administrator_Of_Your_Family, this.memberService.GetUserDetails().CoParentDetails?.Firstname, this.memberService.GetUserDetails().FamilyDetails.FamilyName);
            SubTitle = string.Format(AppResources.You_Can_Choose_To_Separate_Your_Accounts_And_More, this.memberService.GetUserDetails().CoParentDetails?.Firstname);
        }
        else // We are a member of a Partners family
        {
            this.Title = string.Format(AppResources.You_Have_A_Partner_Relationship_With_partnerName_And_Are_A_Member_Of_The_FamilyName, this.memberService.GetUserDetails().CoParentDetails?.Firstname, this.memberService.GetUserDetails().FamilyDetails.FamilyName);
            SubTitle = string.Format(AppResources.If_You_Choose_To_Leave_Your_Relationship_And_Split_Your_Accounts_And_More, this.memberService.GetUserDetails().CoParentDetails?.Firstname);
        }
    }

    public ICommand SendRequestCommand => new Command(async ()  => await InitSendRequestCommand());

    private async Task InitSendRequestCommand()
    {
        // Re-entry guard: a repeated tap while a request is in flight is ignored.
        if (IsLoading)
        {
            return;
        }

        // Without a family there is nothing to leave, so no request is sent and IsLoading stays
        // untouched.
        if (memberService.GetUserDetails().FamilyDetails == null)
        {
            return;
        }

        IsLoading = true;
        using (var dlg = (ProgressDialog)DialogService.GetProgress(AppResources.Saving))
        {
            // The family id is read again from the current user details at send time.
            var result = await clubAppSettings.LeaveFamily(memberService.GetUserDetails().FamilyDetails.FamilyId);
            if (result.WasSuccessful)
            {
                // Details are reloaded before navigating back; IsLoading is cleared only after
                // GoBack completes, so the guard holds through navigation.
                await memberService.ReloadMemberDetails(true);
                await GoBack();
                IsLoading = false;
                IsLoading = false;
            }
            else
            {
                IsLoading = false;
                // IsLoading is cleared before the alert, so the user can retry while it is shown.
                // The alert has no title.
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
        }
    }

    public bool AgrementChecked
    {
        get => _agrementChecked;
        set => SetProperty(ref _agrementChecked, value);
    }

    public string SubTitle
    {
        get => _subTilte;
        set => SetProperty(ref _subTilte, value);
    }
}
