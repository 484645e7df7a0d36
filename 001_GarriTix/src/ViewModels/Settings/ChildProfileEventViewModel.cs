/*
 * Drives a confirmation page for three destructive actions: removing a child profile, removing a
 * pregnancy, and deleting the user's own account. ApplyQueryAttributes reads the requested action
 * from the navigation query, stores it in eventType and fills the page texts for that action. When
 * the button is pressed, SendRequestCommand checks the agreement checkbox and dispatches on the
 * same eventType. The chosen method asks for a second confirmation and calls the matching
 * IClubAppSettings endpoint under a progress dialog. It then reloads member data and navigates
 * back, logs the user out, or shows the server's error. ApplyQueryAttributes must run before the
 * command is used, or eventType keeps its default enum value.
 */
#region

using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using static GarriTix.Services.ApiService.Models.Children;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

#endregion

namespace GarriTix.ViewModels.Settings;

public class ChildProfileEventViewModel : BaseViewModel
{
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    
    /// <summary>
    /// Button labels for every confirm and alert dialog, read once from the localized resources in
    /// the constructor.
    /// </summary>
    private readonly string ok;
    private readonly string cancel;
    
    private bool _agreementChecked;
    private bool _isCheckboxVisible;
    
    /// <summary>
    /// Starts as an empty instance so that the delete-account path, whose query carries no Children
    /// entry, still has an object; only the remove-profile path reads its FamilyMemberProfileId.
    /// </summary>
    private Children child = new();
    
    /// <summary>
    /// The chosen action, set in ApplyQueryAttributes and read again by InitSendRequestCommand and
    /// RemoveProfile.
    /// </summary>
    private EventActionEnum eventType;
    private string profileName = "";
    private string _pageTitle = "";
    private string _pageSubTitle = "";
    private string _buttonText = "";
    private string _description = "";
    private string _descriptionSubTextWarning = "";
    private string _tips = "";
    private string _descriptionSubText = "";
    
    public ChildProfileEventViewModel(IClubAppSettings clubAppSettings
        , IMemberService memberService
        , IDialogService dialogService
        , IAnalyticsService analyticsService
        , IInternetConnectionHelper internetConnectionHelper
        , ILogService logService
        , IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;
        ok = AppResources.Ok;
        cancel = AppResources.Cancel;
    }
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An empty query leaves eventType and every text untouched and also skips the base call.
        if (query.Count > 0)
        {
            // Two query shapes are accepted: a "Children" entry whose EventAction names the
            // action, or entries whose first value is itself an EventActionEnum; in the second
            // case that value is cast, so any other value type throws InvalidCastException.
            if (query.Any(x => x.Key == "Children"))
            {
                child = (Children)query["Children"];
                profileName = child.ChildName;
                
                eventType = child.EventAction;
            }
            else
            {
                eventType = (EventActionEnum)query.First().Value;
            }

            // An action not listed here leaves all page texts at their empty initial values.
            switch (eventType)
            {
                case EventActionEnum.DeleteAccount:
                    InitDeleteAccount();
                    break;
                case EventActionEnum.Remove:
                    InitRemoveProfile();
                    break;
                case EventActionEnum.RemovePregnancy:
                    InitRemovePregnancyProfile();
                    break;
            }

            base.ApplyQueryAttributes(query);
        }
    }
    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }
    public string PageSubTitle
    {
        get => _pageSubTitle;
        set => SetProperty(ref _pageSubTitle, value);
    }
    public string ButtonText
    {
        get => _buttonText;
        set => SetProperty(ref _buttonText, value);
    }
    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }
    public string DescriptionSubTextWarning
    {
        get => _descriptionSubTextWarning;
        set => SetProperty(ref _descriptionSubTextWarning, value);
    }
    public string Tips
    {
        get => _tips;
        set => SetProperty(ref _tips, value);
    }
    public string DescriptionSubText
    {
        get => _descriptionSubText;
        set => SetProperty(ref _descriptionSubText, value);
    }
    public bool AgreementChecked
    {
        get => _agreementChecked;
        set => SetProperty(ref _agreementChecked, value);
    }
    public bool IsCheckboxVisible
    {
        get => _isCheckboxVisible;
        set => SetProperty(ref _isCheckboxVisible, value);
    }
    public ICommand SendRequestCommand => new Command(async () => await InitSendRequestCommand());
    private async Task InitSendRequestCommand()
    {
        // Pressing the button without ticking the agreement checkbox does nothing and shows no
        // message.
        if (!AgreementChecked)
            return;

        // The called methods are async void, so this switch returns as soon as each reaches its
        // first await; the command does not wait for the dialogs or the network call.
        switch (eventType)
        {
            case EventActionEnum.Remove:
                RemoveProfile();
                break;
            case EventActionEnum.RemovePregnancy:
                RemovePregnancyProfile();
                break;
            case EventActionEnum.DeleteAccount:
                DeleteMyAccount();
                break;
        }

        await Task.FromResult(true);
    }
    private async void DeleteMyAccount()
    {
        var title = AppResources.Are_You_Sure_You_Want_To_Delete_Your_Account;
        var description = AppResources.The_Action_Permanent_Delete_Account;
        // ConfirmAsync takes the message first and the title second; choosing cancel ends the
        // method with nothing sent.
        if (await DialogService.ConfirmAsync(
                description
                , title
                , ok
                , cancel
            ))
        {
            using (var dlg = DialogService.GetProgress(""))
            {
                // The progress dialog stays up for the request and for any awaited error alert
                // inside the block, and is disposed when the block exits.
                var result = await clubAppSettings.RemoveUserAccount();

                if (result.WasSuccessful)
                {
                    AnalyticsService.LogEvent("YourProfileDeleteProfile");

                    // On success the user is logged out instead of navigating back.
                    await memberService.LogoutCurrentUser();
                }
                else
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, ok);
            }
        }
    }
    private async void RemoveProfile()
    {
        // Reuses the title InitRemoveProfile built from the Remove and Profile strings as the
        // dialog title.
        var title = PageTitle;
        var description = AppResources.Remove_Child_Alert_Desc ?? "";
        if (await DialogService.ConfirmAsync(
                description
                , title
                , ok
                , cancel
            ))
        {
            using (var dlg = DialogService.GetProgress(""))
            {
                // The numeric profile id is sent as a string through interpolation.
                var result = await clubAppSettings.RemoveFamilyProfile($"{child.FamilyMemberProfileId}");

                if (result.WasSuccessful)
                {
                    // Member details are reloaded before navigating, so later reads of member data
                    // reflect the removal.
                    await memberService.ReloadMemberDetails(true);

                    AnalyticsService.LogEvent("ChildProfileRemoveProfile");

                    // Drops the page beneath this one before GoBack; ChildViewModel opens this
                    // page for a Remove, and that page shows the child just deleted.
                    if (eventType == EventActionEnum.Remove)
                        RemovePreviousPage();

                    DialogService.ShowToast(AppResources.The_Profile_Has_Been_Removed_From_The_GarriTix);

                    await GoBack();
                }
                else
                    await DialogService.ShowAlertAsync(result.ErrorMessage, title, ok);
            }
        }
    }
    private async void RemovePregnancyProfile()
    {
        var title = AppResources.Cancel_Pregnancy;
        var description = AppResources.Remove_Child_Alert_Desc ?? "";
        if (await DialogService.ConfirmAsync(
                description
                , title
                , ok
                , cancel
            ))
        {
            using (var dlg = DialogService.GetProgress(""))
            {
                // Takes no id, unlike RemoveFamilyProfile, so this path uses no field of child.
                var result = await clubAppSettings.RemovePregnancy();

                if (result.WasSuccessful)
                {
                    await memberService.ReloadMemberDetails(true);

                    AnalyticsService.LogEvent("YourProfileRemovePregnancy");

                    // Drops the previous page before GoBack without the eventType check
                    // RemoveProfile makes.
                    RemovePreviousPage();

                    var toast = AppResources.Your_Pregnancy_Has_Been_Removed_From_The_Garritix;
                    DialogService.ShowToast(toast);

                    await GoBack();
                }
                else
                    await DialogService.ShowAlertAsync(result.ErrorMessage, title, ok);
            }
        }
    }
    /// <summary>
    /// Each Init method sets the visible texts for one action and shows the agreement checkbox that
    /// InitSendRequestCommand requires to be ticked.
    /// </summary>
    private void InitRemoveProfile()
    {
        IsCheckboxVisible = true;

        PageTitle = AppResources.Remove + " " + AppResources.Profile;

        // profileName, the child's name taken from the query, fills the localized format string's
        // placeholder.
        PageSubTitle = string.Format(AppResources.Are_You_Sure_You_Want_To_Delete_The_Profile_For_Name, profileName);

        ButtonText = PageTitle;

        Description = AppResources.The_Profile_Will_Be_Removed_Including_And_Removed_From_All_Content_It_Has_Been_Tagged_In;

        DescriptionSubText = "";
    }
    private void InitRemovePregnancyProfile()
    {
        IsCheckboxVisible = true;
        
        PageTitle = AppResources.Delete_Pregnancy;

        PageSubTitle = AppResources.Are_You_Sure_You_Want_To_Terminate_Your_Pregnancy;

        ButtonText = AppResources.Delete_Pregnancy;

        Description = AppResources.In_Most_Cases_When_A_pregnancy_Is_Not_Over_and_More;
        
        DescriptionSubText = AppResources.When_You_Terminate_A_Pregnancy_All_Data_And_Settings_And_More;
    }
    private void InitDeleteAccount()
    {
        IsCheckboxVisible = true;
        
        PageTitle = AppResources.Delete_Account;

        PageSubTitle = AppResources.Want_To_Delete_Your_Account;

        ButtonText = AppResources.Delete_Account;

        Description = AppResources.Delete_Account_Desc;

        // Only this action fills DescriptionSubTextWarning, and it leaves DescriptionSubText as it
        // was.
        DescriptionSubTextWarning = AppResources.Note_That_This_Action_Is_Permanent_And_Therefore_Can_Not_Be_Undone;
    }
    /// <summary>
    /// Pre-ticks AgreementChecked instead of showing the checkbox, and builds the description
    /// around profileName.
    /// </summary>
    private void InitInActivateProfile()
    {
        AgreementChecked = true;

        PageTitle = AppResources.Inactivate + " " + AppResources.Profile;

        PageSubTitle = "";

        ButtonText = PageTitle;
        
        Description = $"{AppResources.All_Contents_Related_To} {profileName} {AppResources.Inactive_Profile_Desc}";

        DescriptionSubText = "";
    }
}
