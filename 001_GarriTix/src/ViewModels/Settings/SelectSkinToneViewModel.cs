/*
 * A settings page view model that lets the user pick one of four skin tones for a child record
 * received through navigation query parameters. ApplyQueryAttributes must run first: it stores the
 * child, pre-selects its current tone and picks one of two modes from the query keys. In send-back
 * mode the chosen tone is broadcast as a SkinToneSelectedMessage through WeakReferenceMessenger
 * before navigating back. Otherwise it is saved with UpdateFamilyProfile and member details are
 * reloaded. IsValid records whether the selection differs from the child's stored tone, and GoBack
 * asks before discarding such a change.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class SelectSkinToneViewModel : BaseViewModel
{
    /// <summary>
    /// Used only in save mode, to persist the chosen tone on the family profile.
    /// </summary>
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    /// <summary>
    /// Stays null until ApplyQueryAttributes receives a Children object; while null, no selection
    /// counts as changed and the save path skips the update call.
    /// </summary>
    private Children? child = null;
    private List<SkinToneOption> _options;

    /// <summary>
    /// Each read builds a new Command; the tapped SkinToneOption arrives as the command parameter.
    /// </summary>
    public ICommand SelectSkinToneCommand { get => new Command(SelectSkinToneAsync); }
    public ICommand UpdatePregnancyCommand { get => new Command(async () => await UpdatePregnancy()); }

    /// <summary>
    /// Starts true and is recomputed in ApplyQueryAttributes; it drives RightText and decides
    /// whether a choice is messaged back or saved.
    /// </summary>
    private bool sendBackMode = true;
    
    public SelectSkinToneViewModel(IClubAppMembers clubAppMembers, 
        IClubAppSettings clubAppSettings,
        ISettingsService settingsService,
        IMemberService memberService, 
        IMediaHelperService mediaHelperService, 
        IDialogService dialogService, 
        IAnalyticsService analyticsService, 
        IInternetConnectionHelper internetConnectionHelper, 
        ILogService logService, 
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;

        IsLoading = true;

        IsLoading = true;
        ShowNavbarBackButton = true;
        _options = new List<SkinToneOption>();
        Title = AppResources.Select_Skin_Tone;

        IsLoading = false;
        // Each option pairs an API SkinTone value with a localized label and an embedded image
        // resource path, giving the list order Medium, Light, Dark, BlackWhite.
        Options.Add(new SkinToneOption() { SkinTone = Services.ApiService.Models.SkinTone.Medium, Text = AppResources.Medium_Skin_Tone, EmbeddedResource = "GarriTix.Resources.EmbeddedImages.brown_fetus.jpg" });
        Options.Add(new SkinToneOption() { SkinTone = Services.ApiService.Models.SkinTone.Light, Text = AppResources.Light_Skin_Tone, EmbeddedResource = "GarriTix.Resources.EmbeddedImages.light_fetus.jpg" });
        Options.Add(new SkinToneOption() { SkinTone = Services.ApiService.Models.SkinTone.Dark, Text = AppResources.Dark_Skin_Tone, EmbeddedResource = "GarriTix.Resources.EmbeddedImages.dark_fetus.jpg" });
        Options.Add(new SkinToneOption() { SkinTone = Services.ApiService.Models.SkinTone.BlackWhite, Text = AppResources.Black_White_Skin_Tone, EmbeddedResource = "GarriTix.Resources.EmbeddedImages.black_white_fetus.jpg" });
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An empty query leaves every default in place, including send-back mode.
        if (query.Count <= 0)
        {
            return;
        }

        // A value under "Children" that is not a Children object ends loading without setting
        // child.
        if (query["Children"] is not Children obj)
        {
            IsLoading = false;
            return;
        }

        // Pre-selects the option matching the stored tone; since each enum value appears once, at
        // most one option matches.
        foreach (SkinToneOption opt in Options)
        {
            if (obj.SkinTone == opt.SkinTone)
            {
                opt.IsSelected = true;
            }
        }

        // Only the key's presence matters, not its value; RightText is computed from this field
        // and has no setter, so its change is raised by hand.
        sendBackMode = query.Any(x => x.Key == "SkinToneSelectedMessage");
        OnPropertyChanged(nameof(RightText));

        child = obj;
        IsLoading = false;
        // Nothing differs from the stored tone yet, so saving stays disabled until
        // SelectSkinToneAsync sees a different choice.
        IsValid = false;
        base.ApplyQueryAttributes(query);
    }

    public override async Task GoBack()
    {
        // With at most one selected option, at most one confirm prompt appears. In save mode
        // UpdatePregnancy navigates back itself, so the return avoids a second navigation. Cancel
        // falls through to base.GoBack and drops the choice.
        foreach (SkinToneOption opt in Options)
        {
            if (opt.IsSelected && child != null && opt.SkinTone != child.SkinTone)
            {
                if (await DialogService.ConfirmAsync(AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save, AppResources.Do_You_Want_To_Save, AppResources.Save, AppResources.Cancel))
                {
                    if (sendBackMode)
                    {
                        WeakReferenceMessenger.Default.Send(new SkinToneSelectedMessage(opt.SkinTone));
                    }
                    else
                    {
                        await UpdatePregnancy();
                        return;
                    }
                }
            }
        }

        await base.GoBack();
    }

    private async Task UpdatePregnancy()
    {
        // The tone is sent only when it differs from the child's; navigation back happens either
        // way.
        if (sendBackMode)
        {
            foreach (SkinToneOption opt in Options)
            {
                if (opt.IsSelected && child != null && opt.SkinTone != child.SkinTone)
                {
                    WeakReferenceMessenger.Default.Send(new SkinToneSelectedMessage(opt.SkinTone));
                }
            }

            await base.GoBack();
        }
        else
        {
            // Saving needs internet access and a changed selection (IsValid).
            if (InternetConnectionHelper.InternetAccess(DialogService) && IsValid)
            {
                // Fixed values: empty short description, not archived, pregnancy mode on. They are
                // sent with the child's existing id, name and birth date.
                string shortDescription = string.Empty;
                bool isArchived = false;
                bool pregnancyMode = true;
                bool success = false;
                string errorMessage = string.Empty;

                // The progress dialog lasts for the whole using block, covering the save, the
                // reload and any error alert.
                using (var dlg = (ProgressDialog)DialogService.GetProgress(AppResources.Saving))
                {
                    if (child != null)
                    {
                        // The tone comes from the first selected option, or null if none is
                        // selected.
                        var result = await clubAppSettings.UpdateFamilyProfile(child.FamilyMemberProfileId, child.ChildName, child.BirthDate, shortDescription, pregnancyMode, isArchived, Options.FirstOrDefault(o => o.IsSelected)?.SkinTone);
                        success = result.WasSuccessful;
                        errorMessage = result.ErrorMessage;
                    }

                    if (success)
                    {
                        // Member details are reloaded and the analytics event logged before
                        // leaving the page.
                        await memberService.ReloadMemberDetails(true);
                        AnalyticsService.LogEvent("YourProfileUpdatePregnancy");
                        await base.GoBack();
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(errorMessage, AppResources.Add_Pregnancy, AppResources.Ok);
                    }
                }
            }
        }

        await Task.FromResult(true);
    }

    public List<SkinToneOption> Options
    {
        get => _options;
        set =>SetProperty(ref _options, value);
    }

    public string RightText
    {
        // Example: a query containing the SkinToneSelectedMessage key shows Use, and any other
        // query shows Save.
        get => sendBackMode ? AppResources.Use : AppResources.Save;
    }

    /// <summary>
    /// Radio-style selection: the tapped tone is marked and given the primary colour, and every
    /// other option is cleared to white. IsValid is reset first and set only on a real change.
    /// Example: child stored as Light, tap Light gives false, tap Dark gives true. A parameter that
    /// is not a SkinToneOption only clears IsValid.
    /// </summary>
    private void SelectSkinToneAsync(object e)
    {
        IsValid = false;

        if (e is SkinToneOption option)
        {
            foreach (SkinToneOption opt in Options)
            {
                if (opt.SkinTone == option.SkinTone)
                {
                    opt.IsSelected = true;
                    opt.ItemMidBackgroundColor = AppColors.Primary500Color;
                    
                    if (child != null && opt.SkinTone != child.SkinTone)
                    {
                        IsValid = true;
                    }
                }
                else
                {
                    opt.IsSelected = false;
                    opt.ItemMidBackgroundColor = AppColors.WhiteColor;
                }
            }
        }
    }
}
