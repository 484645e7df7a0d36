/*
 * Backs the profile screen. On appearing, it fills the labels from the member's details, the app
 * version, the backend status and, when demo features are on, the notification token. It then
 * checks for a newer app version and whether push is registered. A new profile photo is taken or
 * picked, then sent to the cropping view together with a message token. The cropped bytes come
 * back as a messenger message on that same token and are uploaded by UpdateBitMap. CleanUp removes
 * that handler. Other commands send a feedback email, log out, or open other screens.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Models.Types;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using System.Windows.Input;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Services;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using Device = Microsoft.Maui.Controls.Device;

namespace GarriTix.ViewModels.Settings;

public class YourProfileViewModel : BaseViewModel
{
    private readonly ISettingsService _settingsService;
    private readonly IClubAppMembers _clubAppMembers;
    private readonly INotificationService _notificationService;
    private readonly IClubAppSettings _clubAppSettings;
    private readonly IMemberService _memberService;
    private readonly IMediaHelperService _mediaHelperService;

    private byte[]? _profileImageByteArray;
    private string _profileImageSource;

    private bool _showfcmToken;

    // Version Control
    private string _appInfoVersion = "";
    private bool _updateVisible;
    private bool _pushDisabled;

    // Labels
    private string _currentUser = "";
    private string _userName = "";
    private string _endPoint = "";
    private string _fcmToken = "";
    private string _membershipNumber = "";
    private string _versionText = "";

    // File
    private FileResult? _mediaFile;


    public YourProfileViewModel(
INotificationService notificationService,
IClubAppMembers clubAppMembers,
IClubAppSettings clubAppSettings,
ISettingsService settingsService,
IMemberService memberService,
IMediaHelperService mediaHelperService,
IDialogService dialogService,
IAnalyticsService analyticsService,
IInternetConnectionHelper internetConnectionHelper,
ILogService logService,
IPlatformFunctions platformFunctions)
: base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        IsLoading = true;
        IsLoading = true;
        ShowNavbarBackButton = true;
        _notificationService = notificationService;
        _clubAppMembers = clubAppMembers;
        _settingsService = settingsService;
        _clubAppSettings = clubAppSettings;
        _memberService = memberService;
        _mediaHelperService = mediaHelperService;
        // Keyed by the same token that TakePhoto and PickPhoto put into CompletionMessageToken, so
        // only crop results started from this screen arrive here. Results with null bytes are
        // dropped, and the handler stays registered until CleanUp.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.ProfileImageMessage.ToString(), async (r, m) =>
        {
            if (m.Value.ByteArray != null)
            {
                await UpdateBitMap(m.Value.ByteArray);
            }
        });
    }
    #region Properties 
    public ICommand ContactDetailsCommand => new Command(async () => await ShowContactDetails());
    public ICommand NoticeSettingsCommand => new Command(async () => await ShowNoticeSettingsView());
    public ICommand SecrecyCommand => new Command(async () => await ShowSecrecyView());
    public ICommand UpdateCommand => new Command(async () => await UpdateApp());
    public ICommand ManageAccountCommand => new Command(async () => await ShowManageAccountView());
    public ICommand LogoutCommand => new Command(async () => await InitLogoutCommand());
    public ICommand TakePhotoCommand => new Command(async () => await InitTakePhotoCommand());
    public ICommand GoToSettingsCommand => new Command(() => GoToSettings());
    public ICommand SendDebugDataCommand => new Command(async () => await SendDebugData());
    /// <summary>
    /// Builds a feedback email from device details, app version, country and the member's email,
    /// name and mobile phone. The message body also carries FmcToken, which stays empty unless
    /// OnAppearingAsync loaded it while demo features were on.
    /// </summary>
    private async Task SendDebugData()
    {
        var deviceName = DeviceInfo.Name;
        var deviceType = DeviceInfo.DeviceType.ToString();
        var deviceModell = DeviceInfo.Model;
        var deviceManufacturer = DeviceInfo.Manufacturer;

        var platform = DeviceInfo.Platform.ToString();
        var version = DeviceInfo.Version.ToString();
        var appVersion = $"{AppResources.Application_Version} " + AppInfo.VersionString + "(" + AppInfo.BuildString + ") - " + _settingsService.UserCountry.ToString();
        var currentUser = AppResources.Current_User + " " + _memberService.GetUserDetails().Email;
        var name = _memberService.GetUserDetails().Firstname + " " + _memberService.GetUserDetails().Lastname;
        var mobilePhone = _memberService.GetUserDetails().AddressForm.CellPhone;

        var emailAddress = new List<string>();
        var subject = AppResources.The_GarriTix_App;
        var messageBody = "\n\n\n" + "–––––" + "\n" + AppResources.Write_Your_Feedback_And_More + "\n\n\n" + AppResources.This_Information_Will_Be_Sent_And_More + "\n\n" + AppResources.Users_Info + ":" + "\n" + deviceName + ", " + deviceType + ", " + deviceModell + ", " + deviceManufacturer + ", " + platform + ", " + version + ", " + "\n" + appVersion + ", " + "\n" + currentUser + ", " + "\n" + "Name: " + name + "\n" + "Mobile phone: " + mobilePhone + "\n\n\n\n" + "Token: " + FmcToken + "\n\n\n" + AppResources.Please_Remove_Any_And_More + "\n";

        emailAddress.Add("feedback@mail.example");

        var emailService = ServiceHelper.GetService<IMailClientService>();

        // On iOS, the email is composed only when the mail app is configured. Otherwise SendMail
        // goes to the first address, and an alert appears only when it returns false. Other
        // platforms always compose the email.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            if (emailService.IsIosMailAppConfigured())
            {
                await emailService.CreateEmail(subject, messageBody, emailAddress);
            }
            else
            {
                var success = emailService.SendMail(subject, messageBody, emailAddress.First());

                if (!success)
                {
                    await DialogService.ShowAlertAsync(AppResources.No_email_configured, null, AppResources.Ok);
                }
            }
        }
        else
        {
            await emailService.CreateEmail(subject, messageBody, emailAddress);
        }
    }


    #endregion

    #region Bindings
    public byte[]? ProfileImageByteArray
    {
        get => _profileImageByteArray;
        set => SetProperty(ref _profileImageByteArray, value);
    }

    public string LogoImage => "GarriTix.Resources.EmbeddedImages.brivano_logo_large.png";

    /// <summary>
    /// The profile image source from the user, that will be stored in the API
    /// </summary>
    public string ProfileImageSource
    {
        get => _profileImageSource;
        set => SetProperty(ref _profileImageSource, value);
    }

    public string AppInfoVersion
    {
        get => _appInfoVersion;
        set => SetProperty(ref _appInfoVersion, value);
    }
    public string CurrentUser
    {
        get => _currentUser;
        set => SetProperty(ref _currentUser, value);
    }
    public string UserName
    {
        get => _userName;
        set => SetProperty(ref _userName, value);
    }
    public string EndPoint
    {
        get => _endPoint;
        set => SetProperty(ref _endPoint, value);
    }
    public string FmcToken
    {
        get => _fcmToken;
        set => SetProperty(ref _fcmToken, value);
    }
    public bool ShowFmcToken
    {
        get => _showfcmToken;
        set => SetProperty(ref _showfcmToken, value);
    }
    public string MembershipNumber
    {
        get => _membershipNumber;
        set => SetProperty(ref _membershipNumber, value);
    }
    public string VersionText
    {
        get => _versionText;
        set => SetProperty(ref _versionText, value);
    }
    public bool UpdateVisible
    {
        get => _updateVisible;
        set => SetProperty(ref _updateVisible, value);
    }

    public bool PushDisabled
    {
        get => _pushDisabled;
        set => SetProperty(ref _pushDisabled, value);
    }
    #endregion

    #region Private methods

    /// <summary>
    /// The chosen button is compared with the same localized strings that were passed in. Cancel,
    /// or any other answer, matches neither branch, so nothing happens.
    /// </summary>
    private async Task InitTakePhotoCommand()
    {
        var take_new_image = AppResources.Take_New_Picture;
        var choose_from_library = AppResources.Choose_From_Library;

        var result = await DialogService.ShowActionSheetAsync(AppResources.Profile_Picture, AppResources.Cancel, null, take_new_image, choose_from_library);
        if (result.Equals(take_new_image))
        {
            await TakePhoto();
        }
        else if (result.Equals(choose_from_library))
        {
            await PickPhoto();
        }

        await Task.FromResult(true);
    }

    /// <summary>
    /// Returns early when the photo service gives back no file. Otherwise it opens the cropping
    /// view at compression 80, capped at the avatar size. The crop result comes back through the
    /// message handler, not from this method. The analytics event is "add" when no profile image is
    /// shown yet and "update" otherwise. It is logged once navigation returns, not when the image
    /// is saved.
    /// </summary>
    private async Task TakePhoto()
    {
        await MainThread.InvokeOnMainThreadAsync(async () => _mediaFile = await _mediaHelperService.TakePhoto(DialogService));

        if (_mediaFile == null)
        {
            return;
        }

        var photoCropModel = new PhotoCropModel()
        {
            Media = _mediaFile,
            Compression = 80,
            FilterQuality = SkiaSharp.SKSamplingOptions.Default,
            MaxHeightOrWith = _mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            CompletionMessageToken = ImageCropMessageType.ProfileImageMessage.ToString()
        };

        await GoToAsync("PhotoCroppingView", new Dictionary<string, object>
        {
            { "PhotoCropModel", photoCropModel },
        });

        if (string.IsNullOrEmpty(ProfileImageSource))
        {
            AnalyticsService.LogEvent(CustomFirebaseEvent.YourProfileAddProfileImage.ToString(), "ImageSourceType", CameraType.TakePhoto.ToString());
        }
        else
        {
            AnalyticsService.LogEvent(CustomFirebaseEvent.YourProfileUpdateProfileImage.ToString(), "ImageSourceType", CameraType.TakePhoto.ToString());
        }
    }

    /// <summary>
    /// Works like TakePhoto, except that the file comes from the library picker and the analytics
    /// source type is FromLibary.
    /// </summary>
    private async Task PickPhoto()
    {
        await MainThread.InvokeOnMainThreadAsync(async () => _mediaFile = await _mediaHelperService.PickPhoto(DialogService));

        if (_mediaFile == null)
        {
            return;
        }

        var photoCropModel = new PhotoCropModel()
        {
            Media = _mediaFile,
            Compression = 80,
            FilterQuality = SkiaSharp.SKSamplingOptions.Default,
            MaxHeightOrWith = _mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            CompletionMessageToken = ImageCropMessageType.ProfileImageMessage.ToString()
        };

        await GoToAsync("PhotoCroppingView", new Dictionary<string, object>
        {
            { "PhotoCropModel", photoCropModel },
        });

        if (string.IsNullOrEmpty(ProfileImageSource))
        {
            AnalyticsService.LogEvent(CustomFirebaseEvent.YourProfileAddProfileImage.ToString(), "ImageSourceType", CameraType.FromLibary.ToString());
        }
        else
        {
            AnalyticsService.LogEvent(CustomFirebaseEvent.YourProfileUpdateProfileImage.ToString(), "ImageSourceType", CameraType.FromLibary.ToString());
        }
    }

    /// <summary>
    /// Uploads the cropped image as Base64 together with the member's current first and last name,
    /// under a progress dialog that closes when the using block ends. If the server reports
    /// failure, an alert shows and ProfileImageSource stays null. On success, member details are
    /// reloaded so that ProfileImageUrl reflects the new image. Any exception is only written to
    /// the debug console.
    /// </summary>
    private async Task UpdateBitMap(byte[] ba)
    {
        try
        {
            // For UI freeze
            ProfileImageSource = null;

            ProfileImageByteArray = ba;

            string? imageBase64String = null;

            if (_profileImageByteArray != null)
            {
                imageBase64String = Convert.ToBase64String(_profileImageByteArray);
            }

            using (DialogService.GetProgress(AppResources.Saving))
            {
                var result = await _clubAppSettings.UpdateAccountDetails(_memberService.GetUserDetails().Firstname, _memberService.GetUserDetails().Lastname, imageBase64String);

                IsLoading = false;

                if (!result.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, default, AppResources.Ok);
                    return;
                }

                // Reloading is needed because the displayed URL is read from the member details,
                // not from the upload result.
                await _memberService.ReloadMemberDetails(true);

                ProfileImageSource = _memberService.GetUserDetails().ProfileImageUrl;
            }

        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug(ex.Message);
        }
    }

    private async Task ShowContactDetails()
    {
        await GoToAsync("ContactDetailsView");
    }
    private async Task ShowNoticeSettingsView()
    {
        await GoToAsync("NotificationSettingsView");
    }
    private async Task ShowSecrecyView()
    {
        await GoToAsync("PrivacyView");
    }
    private static async Task UpdateApp()
    {
        new OpenAppStore().GotoAppStore();
        await Task.FromResult(true);
    }

    /// <summary>
    /// Expects LatestAppVersion in "major.minor.build" form. For example, "2.5.0" becomes
    /// Version(2,5,0); against an installed 2.4.3 it is newer, so the update button and its text
    /// show. Fewer than three parts or a non-numeric part throws, and the empty catch leaves
    /// UpdateVisible and VersionText unchanged. A null backend status also leaves both unchanged.
    /// </summary>
    private void CheckAppVersion()
    {
        try
        {
            if (BramezoGlobals.BackendStatus != null)
            {
                var version = BramezoGlobals.BackendStatus.LatestAppVersion.Split('.');

                var newVersion = new Version(Convert.ToInt32(version[0]), Convert.ToInt32(version[1]), Convert.ToInt32(version[2]));
                var currentVersion = AppInfo.Version;

                if(newVersion > currentVersion)
                {
                    UpdateVisible = true;
                    VersionText = AppResources.There_Is_A_New_Version_Of_The_GarriTix_App_Available;
                }
                else
                {
                    UpdateVisible = false;
                    VersionText = AppResources.You_Have_The_Latest_Version;
                }
            }
        }
        catch{}
    }
    private async Task ShowManageAccountView()
    {
        await GoToAsync("ManageAccountView");
    }
    /// <summary>
    /// IsLoading stays true for the whole logout call.
    /// </summary>
    private async Task InitLogoutCommand()
    {
        IsLoading = true;
        await _memberService.LogoutCurrentUser();
        IsLoading = false;
    }
    private void GoToSettings() => AppInfo.ShowSettingsUI();
    #endregion

    #region base functions

    /// <summary>
    /// Stops crop results from reaching this instance once the screen is cleaned up.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.ProfileImageMessage.ToString());
        base.CleanUp();
    }

    /// <summary>
    /// Fills the labels inside one try block. An exception there is reported with an info entry,
    /// and the labels after the failing step stay unset. Even then, the version check, the push
    /// state and the base call still run.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        IsLoading = true;
        IsLoading = true;

        try
        {
            // Produces, for example, the localized version label, then "1.2.3(45)", then " - " and
            // the user's country. The country part is skipped when there is no settings service.
            AppInfoVersion = $"{AppResources.Application_Version} " + AppInfo.VersionString + "(" + AppInfo.BuildString + ")" + (_settingsService != null ? " - " + _settingsService.UserCountry.ToString() : "");
            CurrentUser = _memberService.GetUserDetails().Email;
            UserName = _memberService.GetUserDetails().Firstname + " " + _memberService.GetUserDetails().Lastname;
            // Shows nothing when there is no membership number. Otherwise the number follows its
            // localized label.
            MembershipNumber = string.IsNullOrEmpty(_memberService.GetUserDetails().MembershipNumber) ? "" : $"{AppResources.Membership_Number}: {_memberService.GetUserDetails().MembershipNumber}";

                ProfileImageSource = _memberService.GetUserDetails().ProfileImageUrl;

            if (BramezoGlobals.BackendStatus != null)
            {
                // EndPoint is blank when SiteUrl contains the fixed prefix, and shows the full
                // SiteUrl otherwise.
                if (BramezoGlobals.BackendStatus.SiteUrl.Contains("https://www.brivano."))
                {
                    EndPoint = string.Empty;
                }
                else
                {
                    EndPoint = BramezoGlobals.BackendStatus.SiteUrl;
                }
            }

            // The notification token is only requested and shown when the member service enables
            // demo features.
            if (_memberService.ShowDemoFeatures())
            {
                ShowFmcToken = true;
                var (_, fcmToken) = await _notificationService.ValidateNotificationConfig();
                FmcToken = fcmToken;
                LogService.ConsoleWriteLineDebug("Has fcmToken " + FmcToken);
            }
        }
        catch (Exception e)
        {
            var dictionary = new Dictionary<string, object> { { "Info", "Error in OnAppearing" } };
            LogService.ReportError(e, dictionary);
        }

        await Task.Delay(200);
        CheckAppVersion();

        // PushDisabled is the inverse of the notification registration state. It is read on every
        // appearance, so a change made in the system settings shows up on return.
        PushDisabled = !_notificationService.IsRegisteredForNotifications();

        IsLoading = false;
        IsLoading = false;
        await base.OnAppearingAsync();
    }
    #endregion
}
