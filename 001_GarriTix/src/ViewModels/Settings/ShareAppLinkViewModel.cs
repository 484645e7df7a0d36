/*
 * A view model for sharing the app's web page. The constructor builds the share URL from the
 * backend site URL plus a path chosen by the user's country, or uses a fixed URL when no backend
 * status is loaded. It also composes one share message ending in that URL. Four commands send it
 * by email, SMS, clipboard or the system share sheet. Each catches its own failures and logs them,
 * and email and SMS show a not-supported alert.
 */
using System.Windows.Input;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings;

public class ShareAppLinkViewModel : BaseViewModel
{
    /// <summary>
    /// Set once in the constructor. Copy and share-sheet use the bare URL, while email and SMS get
    /// it at the end of shareMessage.
    /// </summary>
    private readonly string _appShareUrl;
    private readonly ISettingsService settingsService;
    private string _mainTitle = "";

    public ShareAppLinkViewModel(
        ISettingsService settingsService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.settingsService = settingsService;
        ShowNavbarBackButton = true;

        MainTitle = AppResources.Share_GarriTix_Title;
        // A null BackendStatus selects the fixed fallback URL instead of the country paths.
        if (BramezoGlobals.BackendStatus != null)
        {
            // Plain string concatenation adds no separator, so SiteUrl needs a trailing slash. Any
            // country not listed uses the default path.
            switch (this.settingsService.UserCountry)
            {
                case CountryEnum.Norway:
                    _appShareUrl = BramezoGlobals.BackendStatus.SiteUrl+"barnet-ditt/digitale-plattformer/";
                    break;
                case CountryEnum.Denmark:
                    _appShareUrl = BramezoGlobals.BackendStatus.SiteUrl + "dig-netop-nu/digitale-platforme/";
                    break;
                case CountryEnum.Finland:
                    _appShareUrl = BramezoGlobals.BackendStatus.SiteUrl + "sinun-vaiheesi/digitaaliset-palvelut/";
                    break;
                default:
                    _appShareUrl = BramezoGlobals.BackendStatus.SiteUrl + "du-just-nu/smarta-appar/";
                    break;
            }
        }
        else
        {
            _appShareUrl = "https://www.babyclub.example/du-just-nu/smarta-appar/";
        }

        // Greeting, two text blocks and the URL, each separated by a blank line.
        shareMessage = AppResources.Hi_Explanation_Mark + "\n\n" + AppResources.Share_App_Link_Text_1+ "\n\n" + AppResources.Share_App_Link_Text_2 + "\n\n" + _appShareUrl;
    }

    /// <summary>
    /// Each read creates a new Command that awaits its handler.
    /// </summary>
    public ICommand ShareLinkByEmailCommand => new Command(async () => await ShareLinkByEmail());
    public ICommand ShareLinkByTextCommand => new Command(async () => await ShareLinkByTextMessage());
    public ICommand CopyLinkCommand => new Command(async () => await CopyLink());
    public ICommand ShareLinkOthersCommand => new Command(async () => await ShareLinkOthers());

    private readonly string shareMessage;

    public string MainTitle
    {
        get => _mainTitle;
        set => SetProperty(ref _mainTitle, value);
    }
    
    public static string BackgroundPlateImage => "GarriTix.Resources.EmbeddedImages.background_plate_share_app_link.png";

    private async Task ShareLinkByEmail()
    {
        try
        {
            // The recipient list is empty, leaving the address to the user in the mail composer.
            // Other exceptions are logged without an alert.
            await Email.ComposeAsync(new EmailMessage
            {
                Subject = AppResources.The_GarriTix_App,
                Body = shareMessage,
                To = new List<string>()
            });
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            LogService.ConsoleWriteLineDebug(fnsEx);
            await DialogService.ShowAlertAsync(AppResources.This_Feature_Is_Not_Supported_On_Your_Device, AppResources.Feature_Not_Supported, AppResources.Ok);
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug("ShareLinkByEmail failed: " + ex.Message);
        }
    }

    private async Task ShareLinkByTextMessage()
    {
        try
        {
            // An empty recipient is passed. SendSms handles not-supported itself, and any other
            // exception surfaces here and is only logged.
            await SendSms(shareMessage, "");
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug("ShareLinkByTextMessage failed: " + ex.Message);
        }
    }

    private async Task CopyLink()
    {
        try
        {
            // Only the URL is copied, not the full message; the toast appears only if copying did
            // not throw.
            await Clipboard.SetTextAsync(_appShareUrl);
            DialogService.ShowToast(AppResources.Link_Copied);
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug("CopyLink failed: " + ex.Message);
        }
    }

    private async Task ShareLinkOthers()
    {
        try
        {
            // The share sheet gets the URL and a title, not the message text.
            var request = new ShareTextRequest
            {
                Uri = _appShareUrl,
                Title = AppResources.The_GarriTix_App
            };
            await Share.RequestAsync(request);
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug("ShareLinkOthers failed: " + ex.Message);
        }
    }


    private async Task SendSms(string messageText, string recipient)
    {
        try
        {
            // The recipient array always holds exactly the one given string, even when it is
            // empty.
            var message = new SmsMessage(messageText, new[] { recipient });
            await Sms.ComposeAsync(message);
        }
        catch (FeatureNotSupportedException ex)
        {
            LogService.ConsoleWriteLineDebug(ex);
            await DialogService.ShowAlertAsync(AppResources.This_Feature_Is_Not_Supported_On_Your_Device, AppResources.Feature_Not_Supported, AppResources.Ok);
        }
    }
}
