/*
 * Handles the popup that follows a thumbs-down, letting the user send feedback by email or
 * postpone. LeaveRemarkAsync writes an email body with device details, app version and build, the
 * user's country, and the current user's email, name and cell phone. It hands the email to
 * IMailClientService, then turns off further rating prompts, logs the action and closes. Later
 * only closes the popup, so prompts stay allowed.
 */
using System.Windows.Input;
using GarriTix.Helpers;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using EvriLia.Maui.Services;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.AppRating;

public class AppRatingThumbsDownPopupViewModel : BaseViewModel
{
    readonly IAnalyticsService analyticsService;
    readonly IMemberService memberService;
    readonly ISettingsService settingsService;

    public AppRatingThumbsDownPopupViewModel(ISettingsService settingsService,
        IMemberService memberService,
        IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService,
        internetConnectionHelper, logService, platformFunctions)
    {
        this.settingsService = settingsService;
        this.analyticsService = analyticsService;
        this.memberService = memberService;
        LeaveRemarkCommand = new Command(async () => { await LeaveRemarkAsync(); });
        LaterCommand = new Command(async () => { await LaterAsync(); });
    }

    public ICommand LeaveRemarkCommand { get; set; }
    public ICommand LaterCommand { get; set; }

    async Task LeaveRemarkAsync()
    {
        var deviceName = DeviceInfo.Name;
        var deviceType = DeviceInfo.DeviceType.ToString();
        var deviceModel = DeviceInfo.Model;
        var deviceManufacturer = DeviceInfo.Manufacturer;
        var platform = DeviceInfo.Platform.ToString();
        var version = DeviceInfo.Version.ToString();
        var appVersion = AppResources.Application_Version + " " + AppInfo.VersionString + "(" + AppInfo.BuildString +
                         ") - " + settingsService.UserCountry;
        // User details are read from IMemberService once for each field used.
        var currentUser = AppResources.Current_User + " " + memberService.GetUserDetails().Email;
        var name = memberService.GetUserDetails().Firstname + " " + memberService.GetUserDetails().Lastname;
        var phoneNumber = memberService.GetUserDetails().AddressForm.CellPhone;

        var attachments = new List<string>();


        var subject = AppResources.The_GarriTix_App;
        // The body starts with blank lines before the dash separator, leaving room for the user's
        // text above the generated details.
        var body = "\n\n\n–––––\n" + AppResources.Write_Your_Feedback_And_More + "\n\n\n" +
                   AppResources.This_Information_Will_Be_Sent_And_More +
                   "\n\n" + AppResources.Users_Info + ":\n" + deviceName + ", " + deviceType + ", " + deviceModel +
                   ", " +
                   deviceManufacturer + ", " + platform + ", " + version + ", " + "\n" + appVersion + ", \n" +
                   currentUser + ", " + "\n" + "Name: " + name + "\nMobile phone: " + phoneNumber + "\n\n\n\n" +
                   AppResources.Please_Remove_Any_And_More + "\n";

        // recipients is the same list object as attachments. It holds one address, derived from
        // the user's country.
        var recipients = attachments;
        recipients.Add(StringExt.GetEmailRecipients(settingsService.UserCountry));


        var service = ServiceHelper.GetService<IMailClientService>();
        // On iOS, a configured Mail app gets a composed email. Otherwise SendMail goes to the
        // first recipient, and a false result shows an alert. Other platforms always use
        // CreateEmail.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            if (service.IsIosMailAppConfigured())
            {
                await service.CreateEmail(subject, body, recipients);
            }
            else
            {
                var result = service.SendMail(subject, body, recipients.First());
                if (result == false)
                {
                    await DialogService.ShowAlertAsync(AppResources.No_email_configured, null, AppResources.Ok);
                }
            }
        }
        else
        {
            await service.CreateEmail(subject, body, recipients);
        }

        // Rating prompts are turned off whichever branch ran and whether or not an email was sent.
        settingsService.AllowAskForRating = false;
        analyticsService.LogEvent("AppRatings", "RatingAction", "LeaveFeedback");
        await RemoveModalPageAsync();
    }

    async Task LaterAsync()
    {
        await RemoveModalPageAsync();
    }
}
