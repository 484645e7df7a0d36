/*
 * Keeps the signed-in member's details in memory and drives what the app does with them. Login,
 * periodic reloads and logout replace the held UserDetails. NavigateOnUserStatus reads the
 * member's status, together with an onboarding step saved on the device, to choose an onboarding
 * screen or the main shell. SilentReloadUserData throttles member reloads using the API client's
 * last reload time, and runs the reconsent check at most once a day; that check can swap the root
 * page to start reconsent. Logout unregisters the device for notifications, clears stored tokens,
 * credentials, cookies and per-user settings, and then shows the welcome view.
 */
using Acr.UserDialogs;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.OnBoarding;
using GarriTix.Views;
using GarriTix.Views.AppRating;
using GarriTix.Views.OnBoarding;
using Plugin.StoreReview;
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared;
using Result = EvriLia.Shared.Helpers.Result<bool>;

#nullable disable
namespace GarriTix.Services
{
    public class MemberService : IMemberService
    {
        /// <summary>
        /// Details of the current member; starts empty and is replaced as a whole by
        /// SetUserDetails, SilentLogin, ReloadMemberDetails and the logout wipe, so a caller
        /// holding an earlier instance keeps the old values.
        /// </summary>
        private UserDetails _userDetails = new UserDetails();
        private readonly IClubAppMembers clubAppMembers;
        private readonly IDialogService dialogService;
        private readonly IInternetConnectionHelper internetConnectionHelper;
        private readonly ILogService logService;
        private readonly ISettingsService settingsService;
        private readonly IPlatformFunctions platformFunctions;
        /// <summary>
        /// Time of the last reconsent check; because it starts at construction time, the first
        /// check in SilentReloadUserData only happens once the service has existed for a full day.
        /// </summary>
        private DateTime isReconsentRequiredDateLastCheck = DateTime.Now;

        public MemberService(
          ISettingsService settingsService,
          IClubAppMembers clubAppMembers,
          IDialogService dialogService,
          IInternetConnectionHelper internetConnectionHelper,
          ILogService logService,
          IPlatformFunctions platformFunctions)
        {
            this.settingsService = settingsService;
            this.clubAppMembers = clubAppMembers;
            this.dialogService = dialogService;
            this.internetConnectionHelper = internetConnectionHelper;
            this.logService = logService;
            this.platformFunctions = platformFunctions;
        }

        public UserDetails GetUserDetails() => _userDetails;

        public void SetUserDetails(UserDetails userDetails) => _userDetails = userDetails;

        /// <summary>
        /// Routes the user by the server status and by the onboarding step saved under
        /// local_user_status. The current page's type name is compared with OnboardingTemplateView
        /// so that a screen already showing onboarding is not navigated to again; fromResume only
        /// matters for onboarded users, and statuses not listed cause no navigation.
        /// </summary>
        public async Task NavigateOnUserStatus(bool fromResume)
        {
            // Stays empty when there is no shell or page, so every onboarding branch then
            // navigates.
            var str = "";
            if (Shell.Current != null && Shell.Current.CurrentPage != null)
                str = ((object)Shell.Current.CurrentPage).GetType().Name;
            var bdpUserStatus = GetUserDetails().BdpUserStatus;
            BdpLocalUserStatus preferences;
            switch (bdpUserStatus)
            {
                // An unknown status is treated as signed out: credentials are wiped and the
                // welcome view becomes the root.
                case BdpUserStatus.UnKnown:
                    await LogoutCurrentUser();
                    break;
                case BdpUserStatus.Registered:
                    // The saved step is read as an int, with -1 when nothing is stored, and cast
                    // to BdpLocalUserStatus.
                    preferences = (BdpLocalUserStatus)platformFunctions.GetPreferences("local_user_status", -1);
                    // With a saved step, only ConfirmedMail leads on to creating or joining a
                    // family and any other step leaves the user where they are; with an unknown
                    // step the account is sent to verification.
                    if (preferences != BdpLocalUserStatus.UnKnown)
                    {
                        if (preferences == BdpLocalUserStatus.ConfirmedMail && str != "OnboardingTemplateView")
                            await platformFunctions.GoToAsync("OnboardingTemplateView", new Dictionary<string, object>()
              {
                {
                  "StartTemplate",
                  OnboardingTemplateTypeEnum.CreatedJoinFamily
                }
              });
                        break;
                    }
                    else
                    {
                        if (!(str != "OnboardingTemplateView"))
                            break;
                        await platformFunctions.GoToAsync("OnboardingTemplateView", new Dictionary<string, object>()
            {
              {
                "StartTemplate",
                OnboardingTemplateTypeEnum.VerifyAccount
              }
            });
                        break;
                    }
                case BdpUserStatus.Confirmed:
                    preferences = (BdpLocalUserStatus)platformFunctions.GetPreferences("local_user_status", -1);
                    // Example: a Confirmed user whose saved step is CreatJoinedFamilyDone starts
                    // onboarding at Pregnancy; a step not listed here causes no navigation.
                    switch (preferences)
                    {
                        case BdpLocalUserStatus.UnKnown:
                        case BdpLocalUserStatus.ConfirmedMail:
                            if (str == "OnboardingTemplateView")
                                break;
                            await platformFunctions.GoToAsync("OnboardingTemplateView", new Dictionary<string, object>()
              {
                {
                  "StartTemplate",
                  OnboardingTemplateTypeEnum.CreatedJoinFamily
                }
              });
                            break;
                        case BdpLocalUserStatus.CreatJoinedFamilyDone:
                            if (str == "OnboardingTemplateView")
                                break;
                            await platformFunctions.GoToAsync("OnboardingTemplateView", new Dictionary<string, object>()
              {
                {
                  "StartTemplate",
                  OnboardingTemplateTypeEnum.Pregnancy
                }
              });
                            break;
                    }
                    break;
                // Pre-onboarded users are sent to the additional-info step whatever step is saved
                // locally.
                case BdpUserStatus.PreOnboarded:
                    if (str == "OnboardingTemplateView")
                        break;
                    await platformFunctions.GoToAsync("OnboardingTemplateView", new Dictionary<string, object>()
          {
            {
              "StartTemplate",
              OnboardingTemplateTypeEnum.AdditionalInfo
            }
          });
                    break;
                case BdpUserStatus.Onboarded:
                    // Onboarded users get a fresh AppShell as the root of the first window, except
                    // on resume, where the current pages are kept.
                    if (Microsoft.Maui.Controls.Application.Current != null && !fromResume)
                    {
                        Microsoft.Maui.Controls.Application.Current.Windows[0].Page = new AppShell();
                        break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true for every member while the backend market key contains a fixed substring;
        /// otherwise it returns true only for the listed demo accounts, which are compared after
        /// lowercasing the email.
        /// </summary>
        public bool ShowDemoFeatures()
        {
            if (BramezoGlobals.BackendStatus != null && BramezoGlobals.BackendStatus.MarketKey.Contains("uatst.brivano."))
                return true;

            string email = GetUserDetails().Email;

            return email.ToLower() switch
            {
                "demo.tester01@mail.example"    => true,
                "demo.tester02@mail.example"    => true,
                "demo.tester03@mail.example"    => true,
                "demo.tester04@mail.example"    => true,
                "demo.tester05@mail.example"    => true,
                "demo.tester06@mail.example"    => true,
                "demo.tester07@mail.example"    => true,
                "demo.tester08@mail.example"    => true,
                "demo.tester09@mail.example"    => true,
                "demo.tester10@mail.example"    => true,
                "demo.tester11@mail.example"    => true,
                "demo.tester12@mail.example"    => true,
                "demo.tester13@mail.example"    => true,
                "demo.tester14@mail.example"    => true,
                "demo.tester15@mail.example"    => true,
                "demo.tester16@mail.example"    => true,
                "demo.tester17@mail.example"    => true,
                "demo.tester18@mail.example"    => true,
                "demo.tester19@mail.example"    => true,
                "demo.tester20@mail.example"    => true,
                "demo.tester21@mail.example"    => true,
                "demo.tester22@mail.example"    => true,
                "demo.tester23@mail.example"    => true,
                "demo.tester24@mail.example"    => true,
                "demo.tester25@mail.example"    => true,
                "demo.tester26@mail.example"    => true,
                "demo.tester27@mail.example"    => true,
                "demo.tester28@mail.example"    => true,
                "demo.tester29@mail.example"    => true,
                "demo.tester30@mail.example"    => true,
                "demo.tester31@mail.example"    => true,
                _                               => false,
            };
        }

        /// <summary>
        /// Returns false without internet or without a stored user id and access token, and returns
        /// true with no network call while the status is still UnKnown. Member data is fetched
        /// again only when the API client's last reload is more than 30 minutes old; inside that
        /// window the method returns true and keeps the held data.
        /// </summary>
        public async Task<bool> SilentReloadUserData(bool fromResume)
        {
            if (!this.internetConnectionHelper.InternetAccess()) return false;
            if (_userDetails.BdpUserStatus == BdpUserStatus.UnKnown) return true;
            if (settingsService.CurrentGbwUserId != 0 && !string.IsNullOrEmpty(settingsService.AuthAccessToken))
            {
                if (clubAppMembers.ApiReloadDateTime < DateTime.Now.AddMinutes(-30.0))
                {
                    // Counts app opens only up to 7: a count of 6 becomes 7, and a count of 7
                    // stays 7.
                    if (settingsService.AppOpenedCount < 7)
                    {
                        settingsService.AppOpenedCount = settingsService.AppOpenedCount + 1;
                    }

                    // A failed reload returns false before the reconsent check, so that check
                    // waits for the next successful reload.
                    if (!await ReloadMemberDetails())
                        return false;
                    // Limits the reconsent check to once per 24 hours; the timestamp is updated
                    // only after the check has finished.
                    if (isReconsentRequiredDateLastCheck < DateTime.Now.AddDays(-1.0))
                    {
                        await IsReconsentRequiredCheckAsync();
                        isReconsentRequiredDateLastCheck = DateTime.Now;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses between two paths. A member marked as liking the app who was last asked more
        /// than 30 days ago gets the platform store review prompt; otherwise, if DisplayAppRating
        /// is set, the in-app rating popup is pushed modally. When neither applies nothing is
        /// shown, and the method still returns true.
        /// </summary>
        public async Task<bool> AskForLikeOrReview()
        {
            try
            {
                var days = (DateTime.Now - settingsService.LastTimeAskedForRating).TotalDays;
                if (settingsService.LikesTheApp && days > (double)30)
                {
                    // The time is stored before the prompt, so a request that throws still counts
                    // as asked; a member last asked 31 days ago qualifies, while exactly 30 days
                    // does not.
                    settingsService.LastTimeAskedForRating = DateTime.Now;
                    await Task.Delay(1000);
                    await CrossStoreReview.Current.RequestReview(false);
                }
                else if (this.settingsService.DisplayAppRating)
                {
                    await Task.Delay(1000);
                    AppRatingPopup view = ServiceHelper.GetService<AppRatingPopup>();
                    // The popup is resolved from the container and pushed on the main thread,
                    // because MAUI navigation must run on the UI thread.
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () => await Shell.Current.Navigation.PushModalAsync(view));
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any error is reported with a context entry and turned into false.
                var errorDict = new Dictionary<string, object> 
                { 
                    {"Info", "Error in AskForLikeOrReview"} 
                };
                logService.ReportError(ex, errorDict);
                return false;
            }
        }

        /// <summary>
        /// Fetches the user's last activity; an unsuccessful API result is passed on as a failed
        /// Result carrying its generic response, while a successful one yields Result(true, true).
        /// </summary>
        public async Task<Result> LastUserActivity()
        {
            try
            {
                var result = await this.clubAppMembers.GetUserActivity();
                if (!result.WasSuccessful)
                    return new Result(result.GenericResponse, false);
            }
            catch (Exception ex)
            {
                this.logService.ReportError(ex, nameof(LastUserActivity));
            }

            return new Result(true, true);
        }

        /// <summary>
        /// Logs in again with the stored user name and password. On failure the held details stay
        /// unchanged, and the user is logged out only when navigateToLoginOnError is set; on
        /// success the returned model replaces the held details.
        /// </summary>
        public async Task<bool> SilentLogin(bool navigateToLoginOnError = false)
        {
            var userResult = await clubAppMembers.LoginUser(settingsService.LoginUserName, settingsService.LoginUserPassword);
            if (!userResult.WasSuccessful || userResult.Model == null)
            {
                if (navigateToLoginOnError)
                    await LogoutCurrentUser();

                return false;
            }

            _userDetails = userResult.Model;

            return true;
        }

        /// <summary>
        /// Asks the backend whether the member must give consent again. If so, the server's message
        /// is shown, the root page becomes a StartupShell unless it already is one, and the app
        /// goes to ReconsentView. If the call is unsuccessful, its error message is shown and a new
        /// empty response is returned.
        /// </summary>
        public async Task<IsReconsentRequiredResponse> IsReconsentRequiredCheckAsync()
        {
            Result<IsReconsentRequiredResponse> result = await clubAppMembers.IsReconsentRequired();
            if (result != null && result.WasSuccessful && result.Model != null)
            {
                if (result.Model.IsReconsentRequired)
                {
                    await this.dialogService.ShowAlertAsync(result.Model.Message, (string)null, AppResources.Ok);
                    // The root is replaced first so that the Shell.Current navigation below runs
                    // on the StartupShell.
                    if (Microsoft.Maui.Controls.Application.Current != null && !(Microsoft.Maui.Controls.Application.Current.Windows[0].Page is StartupShell))
                        Microsoft.Maui.Controls.Application.Current.Windows[0].Page = new StartupShell();
                    await Shell.Current.GoToAsync("ReconsentView");
                    return result.Model;
                }
                else
                    return result.Model;
            }
            else
            {
                await this.dialogService.ShowAlertAsync(result.ErrorMessage, (string)null, AppResources.Ok);
                return new IsReconsentRequiredResponse();
            }
        }

        /// <summary>
        /// Fetches member details when the connection check, which is given the dialog service,
        /// passes. A successful result with a model replaces the held details and, unless
        /// sendMessage is false, sends a ReloadMemberDetailsMessage on the weak-reference messenger
        /// so subscribers can refresh. Any other outcome returns false and keeps the old details.
        /// </summary>
        public async Task<bool> ReloadMemberDetails(bool sendMessage = true)
        {
            if (internetConnectionHelper.InternetAccess(dialogService, true))
            {
                Result<UserDetails> result = await clubAppMembers.GetMemberDetails();
                if (result != null && result.WasSuccessful && result.Model != null)
                {
                    _userDetails = result.Model;
                    if (sendMessage)
                        WeakReferenceMessenger.Default.Send<ReloadMemberDetailsMessage>(new ReloadMemberDetailsMessage(true));
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Services are resolved from the container here instead of using the injected fields.
        /// Device unregistration is awaited first, while the access token is still set.
        /// </summary>
        public async Task WipeAuthenticationAndUserDetails()
        {
            ISettingsService settings = ServiceHelper.GetService<ISettingsService>();
            IMyRestClient myRestClient = ServiceHelper.GetService<IMyRestClient>();
            await ServiceHelper.GetService<INotificationService>().UnregisterDevice();
            settings.AuthAccessToken = string.Empty;
            // An expiry one day in the past marks the cleared token as already expired.
            settings.AuthAccessTokenExpire = DateTime.Now.AddDays(-1);
            settings.LoginUserPassword = string.Empty;
            settings.CurrentGbwUserId = 0;
            // Per-user flags are reset so the next account starts with the height and weight intro
            // shown and the game-points flag cleared.
            settings.ShowWeightHeightIntro = true;
            settings.HasGotten100PointsFromDiaperGame = false;
            // Cookies are cleared so later requests carry none of the previous user's cookies.
            myRestClient.ClearCookieContainer();
            _userDetails = new UserDetails();
        }

        public async Task LogoutCurrentUser()
        {
            await WipeAuthenticationAndUserDetails();
            // Runs after the wipe, so the welcome view starts with no held member and no stored
            // token.
            await platformFunctions.ReplaceRootViewAsync(new ShellContent()
            {
                Content = new WelcomeView(ServiceHelper.GetService<WelcomeViewModel>())
            });
        }
        /// <summary>
        /// Pregnancylength based on country of user
        /// </summary>
        public int PregnancyLenghtForCountry()
        {
            // Codes are matched in lowercase only. Example: "no" gives 283 and "dk" gives 280,
            // while "DK", an unlisted code or a null code falls to the default of 279, the same
            // value as "se".
            switch (_userDetails.CountryIsoCode)
            {
                case "se":
                    return 279;
                case "no":
                    return 283;
                case "dk":
                case "gl":
                case "fo":
                case "fi":
                    return 280;
                default:
                    return 279;
            }
        }
    }
}
