/*
 * Backs the settings hamburger menu. Each exposed command wraps a private async handler that does
 * one of three things: it routes to a named Shell page, it opens an external browser page built
 * from the backend status site URL plus a country-specific path, or it first requests a single
 * sign-on redirect and opens that. Visibility flags come from the user's country, the member
 * service's demo flag, or module bit flags in the global backend status, and a server status
 * message re-raises two of those flags. A profile photo change runs in two stages. TakePhoto or
 * PickPhoto navigates to the cropping page, and the cropped bytes come back through a messenger
 * registration that calls UpdateBitMap to upload and refresh the image.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.DiaperGame;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class HamburgerMenuViewModel : BaseViewModel
{
    private readonly IClubAppMembers clubAppMembers;
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMediaHelperService mediaHelperService;
    private readonly IMemberService memberService;
    private readonly ISettingsService settingsService;
    /// <summary>
    /// The country is read once in the constructor, so ShowPodcastLink ignores later country
    /// changes. The browser and contact handlers read settingsService.UserCountry on every tap
    /// instead.
    /// </summary>
    private readonly CountryEnum _userCountry;

    /// <summary>
    /// Holds the file returned by the media helper so it is still available after the main-thread
    /// marshalled call returns. A null value ends the photo flow before any navigation.
    /// </summary>
    private FileResult? _mediaFile;
    private byte[]? _profileImageByteArray;
    private string? _profileImageSource;

    public HamburgerMenuViewModel(ISettingsService settingsService, IClubAppMembers clubAppMembers,
        IClubAppSettings clubAppSettings, IMemberService memberService,
        IMediaHelperService mediaHelperService, IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        this.settingsService = settingsService;
        this.clubAppMembers = clubAppMembers;
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;
        this.mediaHelperService = mediaHelperService;

        // The string token limits this handler to crop results sent with the same token, which
        // TakePhoto and PickPhoto put in CompletionMessageToken. Results with a null byte array
        // are ignored, so the current image stays.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this,
            ImageCropMessageType.ProfileImageMessage.ToString(), async (_, m) =>
            {
                if (m.Value.ByteArray != null) await UpdateBitMap(m.Value.ByteArray);
            });

        // The message carries nothing used here. The handler only tells bindings to re-read the
        // two module flags, which are recomputed from the global backend status on every get.
        WeakReferenceMessenger.Default.Register<TmServerStatusUpdateMessage>(this, (_, _) =>
        {
            OnPropertyChanged(nameof(ShowDiaperGame));
            OnPropertyChanged(nameof(ShowChecklists));
        });

        _userCountry = this.settingsService.UserCountry;
    }

    /// <summary>
    /// Every read of a command property builds a new Command. The async lambda runs as a plain
    /// Action, so the binding does not wait for the handler to finish.
    /// </summary>
    public ICommand FriendFollowersTapCommand
    {
        get { return new Command(async () => await InitFriendsTapCommand()); }
    }

    public ICommand WeightHeightTapCommand
    {
        get { return new Command(async () => await InitWeightHeightTapCommand()); }
    }

    public ICommand ChecklistsTapCommand
    {
        get { return new Command(async () => await InitChecklistsTapCommand()); }
    }

    public ICommand MyFamilyViewTapCommand
    {
        get { return new Command(async () => await InitMyFamilyViewTapCommand()); }
    }

    public ICommand ForumViewTapCommand
    {
        get { return new Command(async () => await InitForumViewTapCommand()); }
    }

    public ICommand ProductsTapCommand
    {
        get { return new Command(async () => await InitProductsTapCommand()); }
    }

    public ICommand ContractionTimerTapCommand
    {
        get { return new Command(async () => await ContractionTimerViewTapCommand()); }
    }

    public ICommand OffersBenefitsTapCommand
    {
        get { return new Command(async () => await OffersBenefitsViewTapCommand()); }
    }

    public ICommand YourProfileTapCommand
    {
        get { return new Command(async () => await YourProfileViewTapCommand()); }
    }

    public ICommand ArticleLibraryTapCommand
    {
        get { return new Command(async () => await ArticleLibraryViewTapCommand()); }
    }

    public ICommand PointsShopViewTapCommand
    {
        get { return new Command(async () => await InitPointsShopViewTapCommand()); }
    }

    public ICommand ContactUsCommand
    {
        get { return new Command(async () => await InitContactUsCommand()); }
    }

    public ICommand ShareAppLinkCommand
    {
        get { return new Command(async () => await InitShareAppLinkCommand()); }
    }

    public ICommand PodcastTapCommand
    {
        get { return new Command(async () => await InitShowPodcastsCommand()); }
    }

    public ICommand TakePhotoCommand
    {
        get { return new Command(async () => await InitTakePhotoCommand()); }
    }

    public ICommand GameCommand
    {
        get { return new Command(async () => await ShowGameView()); }
    }

    public ICommand OpenAiChatCommand
    {
        get { return new Command(async () => await ShowOpenAiChat()); }
    }

    public ICommand SkinSchoolCommand
    {
        get { return new Command(async () => await SkinSchool()); }
    }

    public ICommand PoopSchoolCommand
    {
        get { return new Command(async () => await PoopSchool()); }
    }

    /// <summary>
    /// MemClean is synchronous, so it is passed to Command directly instead of being wrapped in an
    /// async lambda.
    /// </summary>
    public ICommand MemCleanCommand
    {
        get { return new Command(MemClean); }
    }

    public string FullName
    {
        // Fetches the user details twice and joins them with one space. A null name concatenates
        // as empty, so a first name with a null last name still ends with a trailing space.
        get { return memberService.GetUserDetails().Firstname + " " + memberService.GetUserDetails().Lastname; }
    }

    public bool ShowPodcastLink
    {
        get
        {
            // Only Sweden shows the podcast link. Every other country, including any added later,
            // returns false.
            if (_userCountry == CountryEnum.Sweden) return true;

            return false;
        }
    }

    public bool ShowDiaperGame
    {
        get
        {
            // The backend value is cast to the flags enum and tested with HasFlag, so the item
            // shows only when the DiaperGame bit is set. While no backend status has arrived, the
            // item stays hidden.
            if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.DiaperGame)) return true;

            return false;
        }
    }

    public bool ShowChecklists
    {
        get
        {
            // Same test as ShowDiaperGame but for the ChecklistView bit. The server status message
            // keeps both flags refreshed.
            if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.ChecklistView)) return true;

            return false;
        }
    }

    public byte[]? ProfileImageByteArray
    {
        get => _profileImageByteArray;
        set => SetProperty(ref _profileImageByteArray, value);
    }

    public string? ProfileImageSource
    {
        get => _profileImageSource;
        set => SetProperty(ref _profileImageSource, value);
    }

    /// <summary>
    /// Evaluated on every read and never raises change notification here, so a binding sees a new
    /// value only when it re-reads the property.
    /// </summary>
    public bool ShowOpenAIChat => memberService.ShowDemoFeatures();

    private async Task ShowOpenAiChat()
    {
        await GoToAsync("OpenAiView");
    }
    
    /// <summary>
    /// Appends a country path segment directly to SiteUrl, so the site URL must end with a slash
    /// for the result to be valid. A country outside the four cases opens the bare site URL. When
    /// backend status is null, nothing opens, but IsLoading is still cleared.
    /// </summary>
    private async Task PoopSchool()
    {
        IsLoading = true;
        if (BramezoGlobals.BackendStatus != null)
        {
            string url = BramezoGlobals.BackendStatus.SiteUrl;

            switch (settingsService.UserCountry)
            {
                case CountryEnum.Sweden:
                    url += "bajsskolan/";
                    break;
                case CountryEnum.Norway:
                    url += "baesjeskolen/";
                    break;
                case CountryEnum.Denmark:
                    url += "poo-skolen/";
                    break;
                case CountryEnum.Finland:
                    url += "kakkakoulu/";
                    break;
            }


            AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "ForumWeb");
            // AppendUtmParams receives this object's runtime type name, which is
            // HamburgerMenuViewModel unless a subclass is used.
            await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(url, GetType().Name)));
        }

        IsLoading = false;
    }

    /// <summary>
    /// Follows the same pattern as PoopSchool with different segments. Norway and Denmark map to
    /// the same path.
    /// </summary>
    private async Task SkinSchool()
    {
        IsLoading = true;
        if (BramezoGlobals.BackendStatus != null)
        {
            string url = BramezoGlobals.BackendStatus.SiteUrl;

            switch (settingsService.UserCountry)
            {
                case CountryEnum.Sweden:
                    url += "hudskolan/";
                    break;
                case CountryEnum.Norway:
                    url += "hudskolen/";
                    break;
                case CountryEnum.Denmark:
                    url += "hudskolen/";
                    break;
                case CountryEnum.Finland:
                    url += "ihokoulu/";
                    break;
            }

            AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "ForumWeb");
            await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(url, GetType().Name)));
        }

        IsLoading = false;
    }


    /// <summary>
    /// Only the crop-result registration is removed in this method. The server-status registration
    /// is not unregistered here.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this,
            ImageCropMessageType.ProfileImageMessage.ToString());
        base.CleanUp();
    }

    private async Task InitMyFamilyViewTapCommand()
    {
        await GoToAsync("MyFamilyView");
    }

    /// <summary>
    /// The checks run in priority order: a pending intro wins first, then no active children or
    /// pregnancy, then pregnancy only, and otherwise the main view. A member with no children but
    /// the intro flag still set therefore sees the general intro.
    /// </summary>
    private async Task InitWeightHeightTapCommand()
    {
        if (settingsService.ShowWeightHeightIntro)
        {
            await GoToAsync("WeightHeightIntroView");
        }
        else if (memberService.GetUserDetails().HasNoActiveChildrenOrPregnancy())
        {
            await GoToAsync("WeightHeightIntroNoKidsView");
        }
        else if (memberService.GetUserDetails().HasOnlyPregnancy(memberService.GetUserDetails()!))
        {
            await GoToAsync("WeightHeightIntroNoKidsPregnantView");
        }
        else
        {
            await GoToAsync("WeightHeightView");
        }
    }

    private async Task YourProfileViewTapCommand()
    {
        await GoToAsync("YourProfileView");
    }

    private async Task ArticleLibraryViewTapCommand()
    {
        await GoToAsync("ArticleLibraryView");
    }

    /// <summary>
    /// Clears the intro flag before navigating, so the intro appears once. Every later tap goes
    /// straight to the main checklists view.
    /// </summary>
    private async Task InitChecklistsTapCommand()
    {
        if (settingsService.ShowChecklistsIntro)
        {
            settingsService.ShowChecklistsIntro = false;
            await GoToAsync("ChecklistsIntroView");
            return;
        }

        await GoToAsync("ChecklistsMainView");
    }

    private async Task InitFriendsTapCommand()
    {
        await GoToAsync("MyFriendsView");
    }

    private async Task ContractionTimerViewTapCommand()
    {
        await GoToAsync("ContractionTimerView");
    }

    private async Task OffersBenefitsViewTapCommand()
    {
        AnalyticsService.LogEvent("OffersBenefitsViewOverview");
        await GoToAsync("OffersAndBenefitsView");
    }

    private async Task InitShowPodcastsCommand()
    {
        // IsLoading brackets only the browser launch. The podcast URL adds a leading-slash path to
        // SiteUrl, and the null-conditional lets the expression evaluate even without backend
        // status.
        IsLoading = true;

        AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "PodcastWeb");
        await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(
            BramezoGlobals.BackendStatus?.SiteUrl + "/podcast/", GetType().Name)));
        
        IsLoading = false;
    }

    private async Task InitProductsTapCommand()
    {
        // Uses the same country-to-segment pattern as the school handlers, with product-page paths
        // for each of the four countries.
        IsLoading = true;
        if (BramezoGlobals.BackendStatus != null)
        {
            string url = BramezoGlobals.BackendStatus.SiteUrl;

            switch (settingsService.UserCountry)
            {
                case CountryEnum.Sweden:
                    url += "blojor-byxblojor-och-babyvard/";
                    break;
                case CountryEnum.Norway:
                    url += "produktsider/";
                    break;
                case CountryEnum.Denmark:
                    url += "produkter/";
                    break;
                case CountryEnum.Finland:
                    url += "tuotteet/";
                    break;
            }
            AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "ForumWeb");
            await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(url, GetType().Name)));
        }

        IsLoading = false;
    }

    private async Task InitForumViewTapCommand()
    {
        IsLoading = true;
        // Requests a single sign-on redirect for the forum key. A failed call or a missing model
        // shows the returned error message in an alert. Otherwise the redirect URL opens in the
        // browser. IsLoading is cleared on both paths.
        var singleSignOnResult = await clubAppMembers.SingleSignOn("forum");

        if (!singleSignOnResult.WasSuccessful || singleSignOnResult.Model == null)
            await DialogService.ShowAlertAsync(singleSignOnResult.ErrorMessage, null, AppResources.Ok);
        else
        {
            AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "ForumWeb");
            await Launcher.OpenAsync(new Uri(
                FireBaseAnalyticsEvents.AppendUtmParams(singleSignOnResult.Model.RedirectUrl, GetType().Name)));
        }

        IsLoading = false;
    }

    private async Task InitPointsShopViewTapCommand()
    {
        IsLoading = true;
        // Same sign-on flow as the forum handler, with the points-shop key and its own analytics
        // target.
        var singleSignOnResult = await clubAppMembers.SingleSignOn("pointshop");

        if (!singleSignOnResult.WasSuccessful || singleSignOnResult.Model == null)
            await DialogService.ShowAlertAsync(singleSignOnResult.ErrorMessage, null, AppResources.Ok);
        else
        {
            AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "PointShopWeb");
            await Launcher.OpenAsync(new Uri(
                FireBaseAnalyticsEvents.AppendUtmParams(singleSignOnResult.Model.RedirectUrl, GetType().Name)));
        }

        IsLoading = false;
    }

    private async Task InitShareAppLinkCommand()
    {
        // Calls Shell.Current directly instead of the base GoToAsync helper that the other page
        // navigations use.
        await Shell.Current.GoToAsync("ShareAppLinkView");
    }

    private async Task InitContactUsCommand()
    {
        // Opens a fixed support site per country. Any other country value does nothing, without an
        // alert.
        switch (settingsService.UserCountry)
        {
            case CountryEnum.Sweden:
                await Launcher.OpenAsync(new Uri("https://support-se.babyclub.example/hc/sv"));
                break;
            case CountryEnum.Norway:
                await Launcher.OpenAsync(new Uri("https://support-no.babyclub.example/hc/nb"));
                break;
            case CountryEnum.Finland:
                await Launcher.OpenAsync(new Uri("https://support-fi.babyclub.example/hc/fi"));
                break;
            case CountryEnum.Denmark:
                await Launcher.OpenAsync(new Uri("https://support-dk.babyclub.example/hc/da"));
                break;
        }
    }

    private async Task ShowGameView()
    {
        // Resolves the game page from the service container and shows it modally instead of
        // pushing it onto the Shell route stack.
        var gamepage = ServiceHelper.GetService<GamePage>();
        await PushModal(gamepage);
    }

    private async Task InitTakePhotoCommand()
    {
        var takePicture = AppResources.Take_New_Picture;
        var chooseFromLibrary = AppResources.Choose_From_Library;

        // The action sheet returns the tapped button's text, which is compared with the same
        // localized strings used to build it. Cancel or any other result falls through with no
        // action.
        var action = await DialogService.ShowActionSheetAsync(AppResources.GarriTix, AppResources.Cancel, null,
            takePicture, chooseFromLibrary);

        if (action.Equals(takePicture))
            await TakePhoto();
        else if (action.Equals(chooseFromLibrary)) await PickPhoto();

        await Task.FromResult(true);
    }

    private async Task TakePhoto()
    {
        // The media helper runs on the main thread, and its result lands in the field so the code
        // after the marshalled call can test it.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            _mediaFile = await mediaHelperService.TakePhoto(DialogService);
        });

        if (_mediaFile == null) return;

        // Compression 80 and the avatar-sized maximum dimension go to the cropping page. The token
        // makes the crop result reach the constructor's messenger handler.
        var photoCrop = new PhotoCropModel
        {
            Media = _mediaFile,
            Compression = 80,
            FilterQuality = SKSamplingOptions.Default,
            MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            CompletionMessageToken = ImageCropMessageType.ProfileImageMessage.ToString()
        };

        // The model is passed as a navigation parameter keyed "PhotoCropModel". The upload happens
        // later, through the messenger and UpdateBitMap, not in this method.
        await Shell.Current.GoToAsync("PhotoCroppingView", new Dictionary<string, object>
        {
            { "PhotoCropModel", photoCrop }
        });

        // An empty ProfileImageSource logs the add event and any existing source logs update, with
        // the source type recorded as a parameter.
        AnalyticsService.LogEvent(string.IsNullOrEmpty(ProfileImageSource)
            ? "YourProfileAddProfileImage"
            : "YourProfileUpdateProfileImage", "ImageSourceType", "TakePhoto");
    }

    /// <summary>
    /// Mirrors TakePhoto, but gets the file from the library picker and logs a different
    /// source-type value.
    /// </summary>
    private async Task PickPhoto()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            _mediaFile = await mediaHelperService.PickPhoto(DialogService);
        });

        if (_mediaFile == null) return;

        var photoCrop = new PhotoCropModel
        {
            Media = _mediaFile,
            Compression = 80,
            FilterQuality = SKSamplingOptions.Default,
            MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            CompletionMessageToken = ImageCropMessageType.ProfileImageMessage.ToString()
        };

        await Shell.Current.GoToAsync("PhotoCroppingView", new Dictionary<string, object>
        {
            { "PhotoCropModel", photoCrop }
        });

        AnalyticsService.LogEvent(string.IsNullOrEmpty(ProfileImageSource)
            ? "YourProfileAddProfileImage"
            : "YourProfileUpdateProfileImage", "ImageSourceType", "FromLibary");
    }

    /// <summary>
    /// Clears the image source, stores the new bytes, base64-encodes them and sends them with the
    /// current first and last names to UpdateAccountDetails while a saving progress dialog shows.
    /// On success, member details are reloaded and the server's image URL is shown. On failure, an
    /// alert appears and the source stays null. Exceptions are only written to the debug console.
    /// </summary>
    private async Task UpdateBitMap(byte[] ba)
    {
        try
        {
            // note: for some weird reason, if the photo is cropped, the image is not cleared until after it has changed
            // this is not the case when no cropping is done, nor is it the case on iOS
            // so.... set the image source to null, and then set the byte array and image source to the new values
            ProfileImageSource = null;

            ProfileImageByteArray = ba;
            string? profileImageBase64 = null;
            // Reads the backing field that SetProperty just assigned, so it holds the same array
            // as ba. A non-null ba always yields a base64 string.
            if (_profileImageByteArray != null) profileImageBase64 = Convert.ToBase64String(_profileImageByteArray);

            using (var progress = DialogService.GetProgress(AppResources.Saving))
            {
                var resultProfileImage = await clubAppSettings.UpdateAccountDetails(
                    memberService.GetUserDetails().Firstname,
                    memberService.GetUserDetails().Lastname, profileImageBase64);
                IsLoading = false;
                if (!resultProfileImage.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(resultProfileImage.ErrorMessage, null, AppResources.Ok);
                }
                else
                {
                    await memberService.ReloadMemberDetails(true);
                    ProfileImageSource = memberService.GetUserDetails().ProfileImageUrl;
                }
            }
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug(ex.Message);
        }
    }

    /// <summary>
    /// When the cached user id is 0, details are reloaded first. The second check reads the
    /// reloaded value, so the image and name refresh only once a nonzero id is present.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        //update the navbad and image if user is not logged in, this is because the viemodel was loaded when the user was not logged in
        if (memberService.GetUserDetails().GbwUserId == 0)
        {
            await memberService.ReloadMemberDetails(true);
        }

        if (memberService.GetUserDetails().GbwUserId != 0)
        {
            ProfileImageSource = memberService.GetUserDetails().ProfileImageUrl;
            OnPropertyChanged(nameof(FullName));
        }

        await base.OnAppearingAsync();
    }

    public bool ShowMemClean => false;
    public string MemInfoText { get; private set; } = "";

    /// <summary>
    /// Reports committed memory before and after two rounds of waiting for finalizers and
    /// collecting. The second round collects objects released by finalizers that ran in the first.
    /// For example, 52428800 committed bytes divided by 1024² displays as 50.00 MB.
    /// </summary>
    private void MemClean()
    {
        var before = GC.GetGCMemoryInfo();

        GC.WaitForPendingFinalizers();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        var after = GC.GetGCMemoryInfo();

        MemInfoText = $"Before: {before.TotalCommittedBytes / Math.Pow(1024.0, 2.0):N2} MB / After: {after.TotalCommittedBytes / Math.Pow(1024.0, 2.0):N2} MB";
        // MemInfoText has an auto-property private setter that raises no notification, so the
        // change event is raised by hand after the text is set.
        OnPropertyChanged(nameof(MemInfoText));
    }
}
