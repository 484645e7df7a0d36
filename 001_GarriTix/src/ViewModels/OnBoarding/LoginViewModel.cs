/*
 * Runs the sign-in page: it pre-fills the email from saved settings, checks that both fields are
 * non-empty, logs in through the member API and then routes the user by account state. An
 * onboarded user goes either to the reconsent flow, after StartupShell is made the root page, or
 * to AppShell after push registration; other users are handed to the member service to navigate. A
 * login refused for a migrated account triggers a password reset email instead. OnAppearing
 * refreshes the version label and the endpoint text.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views;
using GarriTix.Views.OnBoarding;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly INotificationService notificationService;
        private readonly ISettingsService settingsService;
        private readonly IClubAppMembers clubAppMembers;
        private readonly IInAppNotificationService inAppNotificationService;
        private readonly IMemberService memberService;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _password;
        private bool _showInfo;
        private string _endPoint = "";
        private string _appInfoVersion = "";
        public LoginViewModel(INotificationService notificationService, ISettingsService settingsService, IClubAppMembers clubAppMembers, IInAppNotificationService inAppNotificationService, IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            var page = Application.Current?.Windows[0].Page;
            if (page != null)
            {
                // The back button is shown only when the current root page has something on its
                // navigation stack.
                ShowNavbarBackButton = page.Navigation.NavigationStack.Count > 0;
            }

            this.notificationService = notificationService;
            this.settingsService = settingsService;
            this.clubAppMembers = clubAppMembers;
            this.inAppNotificationService = inAppNotificationService;
            this.memberService = memberService;
            _email = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();

            // Pre-fills the last username saved by a successful login; OnAppearing does the same
            // again each time the page shows.
            Email.Value = this.settingsService.LoginUserName;
            IsValid = false;
            AddValidations();
        }

        public string EndPoint
        {
            get => _endPoint;
            set => SetProperty(ref _endPoint, value);
        }

        public string AppInfoVersion
        {
            get => _appInfoVersion;
            set => SetProperty(ref _appInfoVersion, value);
        }
        public ICommand SignInCommand => new Command(async () => await SignInAsync());

        public ICommand SendResetPasswordRequestCommand => new Command(async () => await SendResetPasswordRequestAsync());

        public ValidatableObject<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public ValidatableObject<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Both rules only require a non-empty value, so email format is not checked here, unlike
        /// on the forgot-password page.
        /// </summary>
        private void AddValidations()
        {
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Email });
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.A_Password_Is_Required });
        }

        public bool Show
        {
            get => _showInfo;
            set => SetProperty(ref _showInfo, value);
        }

        private async Task SendResetPasswordRequestAsync()
        {
            if (!InternetConnectionHelper.InternetAccess(DialogService, true))
                return;

            await GoToAsync("ForgotPasswordView");
        }
        private async Task SignInAsync()
        {
            // ValidateInput sets IsValid, so a blank field stops the sign-in before the loading
            // flag is raised.
            ValidateInput();

            if (!IsValid)
                return;

            IsLoading = true;

            // Without internet access the whole block is skipped, and only the loading flag is
            // cleared below.
            if (InternetConnectionHelper.InternetAccess(DialogService, true) && _email.Value != null && _password.Value != null)
            {
                var result = await clubAppMembers.LoginUser(_email.Value, _password.Value);

                // The pattern requires both success and a returned member model; a successful
                // result with no model falls through to the migrated-user and error branches.
                if (result is { WasSuccessful: true, Model: not null })
                {
                    memberService.SetUserDetails(result.Model);
                    AnalyticsService.LogEvent("RegisterAndLogin", "ActionName", "LoggedIn");
                    // These saved values are what the constructor and OnAppearing later read back
                    // to pre-fill the email.
                    settingsService.LoginUserName = _email.Value;
                    settingsService.LoginUserPassword = _password.Value;

                    // IsOnboarded is read from the details just stored by SetUserDetails. When
                    // reconsent is not required and GbwUserId is 0, neither inner branch runs, so
                    // the user stays on the login page once loading clears.
                    if (memberService.GetUserDetails().IsOnboarded)
                    {
                        var reconsentResult = await memberService.IsReconsentRequiredCheckAsync();

                        if (reconsentResult.IsReconsentRequired)
                        {
                            // Ensure the StartupShell is the active page before navigating
                            if (Application.Current != null && Application.Current.Windows[0].Page is not StartupShell)
                            {
                                Application.Current.Windows[0].Page = new StartupShell();
                            }
                            // Using GoToAsync to navigate withing ReconsentView with the response as parameter
                            // This is the prefered way to navigate within a Shell context
                            await GoToAsync(nameof(ReconsentView), new Dictionary<string, object> { { "IsReconsentRequiredResponse", reconsentResult }, });
                            return;
                        }
                        else if (Application.Current != null && memberService.GetUserDetails().GbwUserId != 0)
                        {
                            // Check if Firebase is initialized
                            var notificationConfigResult = await notificationService.ValidateNotificationConfig();

                            // Token registration is skipped when Item1 is false, but AppShell
                            // still replaces the root page below.
                            if (notificationConfigResult.Item1) // IsFirebaseApiKeyPresent
                            {
                                await notificationService.RegisterFcmTokenIfNeeded(notificationConfigResult.Item2, memberService.GetUserDetails().Email);
                            }
                            Application.Current.Windows[0].Page = new AppShell();
                        }
                    }
                    else
                    {
                        // Navigation for users not yet onboarded is delegated to the member
                        // service's NavigateOnUserStatus.
                        await memberService.NavigateOnUserStatus();
                    }
                }
                else if (result?.GenericResponse?.InternalMessage != null && result.GenericResponse.InternalMessage.Contains("bdpMigratedUserLogin"))
                {
                    // Migrated users cannot log in until their password is updated, so send a password reset instead.
                    var resultSendRestore = await clubAppMembers.ForgotPassword(_email.Value);

                    // A sent reset email is confirmed with the address appended to the message. If
                    // the reset fails and a backend status is known, the user is told instead that
                    // the account was migrated, with the site URL formatted into the text.
                    if (resultSendRestore.WasSuccessful)
                    {
                        await DialogService.ShowAlertAsync(AppResources.A_Verification_Email_Has_Been_Sent_To + _email.Value, null, AppResources.Ok);
                    }
                    else if (BramezoGlobals.BackendStatus is not null)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.Your_Account_Has_Been_Migrated_And_More, BramezoGlobals.BackendStatus.SiteUrl), AppResources.GarriTix, AppResources.Ok);
                    }
                }
                else
                {
                    // Any other failure shows the API's error message; the null-forgiving operator
                    // treats result as non-null here.
                    await DialogService.ShowAlertAsync(result!.ErrorMessage, null, AppResources.Ok);
                }
            }

            // Reached after every branch except the reconsent navigation, which returns early.
            IsLoading = false;
        }

        /// <summary>
        /// Both fields are validated even when the first fails, so each field's validation state is
        /// updated in the same pass.
        /// </summary>
        public override bool ValidateInput()
        {
            var isEmailValid = _email.Validate();

            var isPasswordValid = _password.Validate();

            if (isEmailValid && isPasswordValid)
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
            }

            return IsValid;
        }
        public override void OnAppearing()
        {
            Email.Value = settingsService.LoginUserName;
            // Builds the label from the localized version text, the app version, the build in
            // parentheses and, after a dash, the stored country name.
            AppInfoVersion = AppResources.Application_Version + " " + AppInfo.VersionString + "(" + AppInfo.BuildString + ") - " + settingsService.UserCountry.ToString();

            if (InternetConnectionHelper.InternetAccess(DialogService, true))
            {
                // EndPoint is emptied when the backend site URL contains the fixed prefix checked
                // here, and otherwise shows that URL. Without internet access or a known backend
                // status it keeps its previous value.
                if (BramezoGlobals.BackendStatus != null && BramezoGlobals.BackendStatus.SiteUrl.Contains("https://www.brivano."))
                {
                    EndPoint = string.Empty;
                }
                else if (BramezoGlobals.BackendStatus != null)
                    EndPoint = BramezoGlobals.BackendStatus.SiteUrl;
            }

            // Show is set to true on every appearance and is never set false in this class.
            Show = true;
            base.OnAppearing();
        }
    }
}
