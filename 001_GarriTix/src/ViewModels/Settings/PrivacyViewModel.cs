/*
 * Shows the family's read-privacy options as a selectable list plus a comments-and-likes switch,
 * and saves both. On first appearance GetPrivacySettings loads the options, merges them into
 * AvailableReadPrivaciesList and then loads the switch value. SaveAsync sends the selected option
 * and then the switch, and stops at the first failure. Both calls use familyId, which falls back
 * to "0" when the member has no family details, and SaveAsync uses IsRefreshing to refuse a second
 * run.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarriTix.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Helpers;

namespace GarriTix.ViewModels.Settings;

public class PrivacyViewModel : EvriLia.Shared.ViewModels.BaseViewModel
{
    #region Services
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    #endregion

    #region Members

    ObservableCollection<PrivacyModel> _availableReadPrivaciesList = new();
    double _availableReadPrivaciesListHeight;
    bool _allowCommentsAndLikes;

    /// <summary>
    /// Read once in the constructor, so a later change to the member's family is not seen by this
    /// instance.
    /// </summary>
    string? familyId;
    #endregion

    #region Constructor
    public PrivacyViewModel(
        IClubAppSettings clubAppSettings,
        IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;
        this.ShowNavbarBackButton = true;

        if (this.memberService.GetUserDetails().FamilyDetails != null)
        {
            this.familyId = this.memberService.GetUserDetails().FamilyDetails.FamilyId.ToString();
        }
        else
        {
            this.familyId = "0";
        }

        this.AvailableReadPrivaciesList = new();
    }
    #endregion

    #region Override methods
    public async override Task OnAppearingAsync()
    {
        // Settings load only on the first appearance, so returning to the page keeps the list as
        // the user left it.
        if (FirstTimeAppearing)
        {
            await this.GetPrivacySettings();
        }

        await base.OnAppearingAsync();
    }
    #endregion

    #region ICommands

    public ICommand SaveCommand => new Command(async () => await this.SaveAsync());

    #endregion

    #region Properties

    public double AvailableReadPrivaciesListHeight
    {
        get { return _availableReadPrivaciesListHeight; }
        set { SetProperty(ref _availableReadPrivaciesListHeight, value, nameof(AvailableReadPrivaciesListHeight)); }
    }

    public bool AllowCommentsAndLikes
    {
        get { return _allowCommentsAndLikes; }
        set { SetProperty(ref _allowCommentsAndLikes, value, nameof(AllowCommentsAndLikes)); }
    }

    public ObservableCollection<PrivacyModel> AvailableReadPrivaciesList
    {
        get { return _availableReadPrivaciesList; }
        set
        {
            SetProperty(ref _availableReadPrivaciesList, value, nameof(AvailableReadPrivaciesList));
        }
    }

    #endregion

    #region Private methods

    private async Task SaveAsync()
    {
        // Refuses to start while a save or load is already running.
        if (IsRefreshing)
            return;

        IsRefreshing = true;

        // Nothing is saved when no item is selected, for example when loading failed and the list is
        // empty.
        var readPrivacy = AvailableReadPrivaciesList.FirstOrDefault(x => x.IsSelected);
        if (readPrivacy == null)
        {
            IsRefreshing = false;
            return;
        }
        // Only the first selected item is sent, identified by its Type name.
        var readPrivacyResponse = await clubAppSettings.SetReadPrivacySettings(familyId, readPrivacy.Type.ToString());

        if (!readPrivacyResponse.WasSuccessful)
        {
            IsRefreshing = false;
            await DialogService.ShowAlertAsync(readPrivacyResponse.ErrorMessage, string.Empty, AppResources.Ok);
            return;
        }

        // The switch is sent as "True" or "False", and only after the read privacy was saved, so a
        // failure here leaves that first change stored.
        var allowCommentsAndLikesResponse = await clubAppSettings.SetAllowCommentsAndLikes(familyId, AllowCommentsAndLikes.ToString());

        if (!allowCommentsAndLikesResponse.WasSuccessful)
        {
            IsRefreshing = false;
            await DialogService.ShowAlertAsync(allowCommentsAndLikesResponse.ErrorMessage, string.Empty, AppResources.Ok);
            return;
        }

        // IsRefreshing is cleared only after navigation back completes.
        await this.GoBack();
        IsRefreshing = false;
    }

    private async Task GetPrivacySettings()
    {
        IsRefreshing = true;
        var response = await clubAppSettings.GetPrivacySettings();
        // The switch value is fetched only after the option list has loaded; a failed list load
        // skips it.
        if (response.WasSuccessful && response.Model != null)
        {
            RePaintAvailableReadPrivaciesItems(response.Model);

            // IsLoading covers only this second request.
            IsLoading = true;
            var allowCommentsAndLikesResponse = await clubAppSettings.GetAllowCommentsAndLikes(this.familyId);
            IsLoading = false;

            if (allowCommentsAndLikesResponse.WasSuccessful && allowCommentsAndLikesResponse.Model != null)
            {
                AllowCommentsAndLikes = allowCommentsAndLikesResponse.Model.AllowCommentsAndLikes;
            }
            else
            {
                IsRefreshing = false;
                await DialogService.ShowAlertAsync(allowCommentsAndLikesResponse.ErrorMessage, string.Empty, AppResources.Ok);
            }
        }
        else
        {
            IsRefreshing = false;
            await DialogService.ShowAlertAsync(response.ErrorMessage, string.Empty, AppResources.Ok);
        }

        // Clears the flag on the success path; the failure branches already cleared it before
        // their alerts.
        IsRefreshing = false;
    }

    /// <summary>
    /// When the server sends no options the list keeps its previous content; after a failed first
    /// load it stays empty and SaveAsync saves nothing.
    /// </summary>
    private void RePaintAvailableReadPrivaciesItems(PrivacySettings privacySettings)
    {
        //Paint only these fields that we need for this module
        if (privacySettings.AvailableReadPrivacies != null && privacySettings.AvailableReadPrivacies.Count > 0)
        {
            // 45 units per option, so three options give 135.
            this.AvailableReadPrivaciesListHeight = 45 * privacySettings.AvailableReadPrivacies.Count;

            var readPrivacy = privacySettings.ReadPrivacy;

            //Removing missing entities
            for (int i = AvailableReadPrivaciesList.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps RemoveAt from shifting items that have not been checked
                // yet.
                if (!privacySettings.AvailableReadPrivacies.Any(x => x.Type == AvailableReadPrivaciesList[i].Type))
                {
                    AvailableReadPrivaciesList.RemoveAt(i);
                }
            }
            //Adding and modifying entities
            foreach (var model in privacySettings.AvailableReadPrivacies)
            {
                // Items already in the list are updated in place, so the same instances stay in
                // the collection and only their selection changes.
                var privacyModel = AvailableReadPrivaciesList.FirstOrDefault(x => x.Type == model.Type);

                if (privacyModel != null)
                {
                    privacyModel.IsSelected = privacyModel.Type == readPrivacy.Type;
                }
                else
                {
                    // New items are flagged as read-privacy entries and appended in server order
                    // after any kept items.
                    model.IsReadPrivacy = true;
                    model.IsSelected = model.Type == readPrivacy.Type;

                    AvailableReadPrivaciesList.Add(model);
                }
            }
        }
    }
    #endregion
}
