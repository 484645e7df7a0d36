/*
 * Ties the app's lifecycle to connectivity and backend checks, silent sign-in and page routing,
 * and turns Firebase push notifications into navigation. On start and resume it first checks
 * internet access and then the backend status service. Only when both pass does it reload the user
 * and run InitApp, which picks the root page from the stored token, the chosen country and the
 * onboarding state. A failed check replaces the window's page with a prompt and sets the shared
 * lockdown flag, which InitApp clears when it installs a fresh AppShell. Static handlers reach the
 * instance through BramezoGlobals.App, and the shared ApplicationState decides whether received
 * pushes refresh notifications.
 */
using CommunityToolkit.Mvvm.Messaging;

using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Resources.Theming;
using GarriTix.Services;
using GarriTix.ViewModels.OnBoarding;
using GarriTix.ViewModels.Story;
using GarriTix.Views;
using GarriTix.Views.OnBoarding;
using GarriTix.Views.Story;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

using EvriLia.Maui.Messages;
using EvriLia.Maui.Services;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Maui.Views;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Models;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix
{
    public partial class App : Application
    {
        private readonly ISettingsService settingsService;
        private readonly INotificationService notificationService;
        private readonly IMemberService memberService;
        private readonly ILogService logService;
        private readonly IAnalyticsService analyticsService;
        private readonly IInternetConnectionHelper internetConnectionHelper;
        private readonly IPlatformFunctions platformFunctions;
        /// <summary>
        /// OnResume polls while this is false; OnStart and the AndroidResumedMessage handler set it
        /// back to true.
        /// </summary>
        private bool androidResumed = true;

        /// <summary>
        /// The injected services are kept for the instance lifecycle methods; the static handlers
        /// further down resolve their own services through ServiceHelper instead.
        /// </summary>
        public App(IInternetConnectionHelper internetConnectionHelper, ISettingsService settingsService, INotificationService notificationService, IMemberService memberService, ILogService logService, IAnalyticsService analyticsService, IPlatformFunctions platformFunctions)
        {
            this.internetConnectionHelper = internetConnectionHelper;
            this.settingsService = settingsService;
            this.notificationService = notificationService;
            this.memberService = memberService;
            this.logService = logService;
            this.analyticsService = analyticsService;
            this.platformFunctions = platformFunctions;

            InitializeComponent();

            if (Current != null)
            {
                // Forces the light theme whatever the device setting is; the null check guards
                // against no current Application being set yet.
                Current.UserAppTheme = AppTheme.Light;
            }

            // The culture is fixed to Sweden at construction, independent of the country the user
            // stores later.
            this.settingsService.SetCurrentCultureOnAllThreads(CountryEnum.Sweden);

            // Published before the push events are hooked up, so the static handlers and checks
            // can cast it back to App and swap Windows[0].Page.
            BramezoGlobals.App = this;

            Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current.NotificationReceived += Current_NotificationReceived;
            Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current.NotificationTapped += Current_NotificationTapped;

            // Registered with this instance as the recipient; the handler only re-arms the flag
            // that OnResume waits on.
            WeakReferenceMessenger.Default.Register<AndroidResumedMessage>(this, (r, m) =>
            {
                androidResumed = true;
            });
        }

        protected override Microsoft.Maui.Controls.Window CreateWindow(Microsoft.Maui.IActivationState? activationState)
        {
            // Every window starts on the start-up shell; OnStart, InitApp and the status checks
            // later replace Windows[0].Page.
            return new Microsoft.Maui.Controls.Window(new StartupShell());
        }

        private static async void Current_NotificationTapped(object? sender, Plugin.Firebase.CloudMessaging.EventArgs.FCMNotificationTappedEventArgs e)
        {
            // The tap is routed to the stage page only for types "9" and "10"; any other type,
            // including a missing one, goes through the system-change path.
            e.Notification.Data.TryGetValue("type", out var notificationType);
            bool gotoStage = notificationType == "9" || notificationType == "10";

            // These defaults of 0 are what a missing or unparsable value leaves behind.
            int stageValue = 0;
            int periodValue = 0;
            int familyMemberMobileIdValue = 0;
            bool valuesParsed = false;

            // Single & rather than && makes every lookup and parse run, so each out value is
            // assigned even after an earlier failure; for example stage "3", period "x" and id
            // "12" give 3, 0 and 12 with valuesParsed false, so the tap goes to the system-change
            // path.
            try
            {
                // Each value is parsed on its own as an int. An absent key or a non-numeric value
                // leaves that value at 0 and marks the values as not parsed.
                valuesParsed = (e.Notification.Data.TryGetValue("stage", out var stageText) & int.TryParse(stageText, out stageValue))
                    & (e.Notification.Data.TryGetValue("period", out var periodText) & int.TryParse(periodText, out periodValue))
                    & (e.Notification.Data.TryGetValue("familyMemberMobileId", out var familyMemberMobileIdText) & int.TryParse(familyMemberMobileIdText, out familyMemberMobileIdValue));
            }
            catch (Exception)
            {

            }

            // Without a valid child, stage and period the tap goes through the system-change path.
            gotoStage = gotoStage && valuesParsed;

            // A tap can fire while the start-up shell or a prompt page is still the root, so
            // navigation waits until the window's page is the AppShell that holds the routes.
            await WaitForMainPageToBeAppShell();

            // Only two values come out of the tap handler: the literal "Stage" or the name of the
            // SystemChange enum member.
            await ProcessNotification(
                gotoStage == true ? "Stage" : PushNotificationTyp.SystemChange.ToString(), 
                stageValue,
                periodValue,
                familyMemberMobileIdValue);
        }

        /// <summary>
        /// Routes a notification by its kind: "Stage" navigates to the stages route with the child,
        /// stage and period, and any other kind refreshes or opens the notifications list depending
        /// on the page on screen.
        /// </summary>
        private static async Task ProcessNotification(string msg, int stageValue, int periodValue, int familyMemberMobileIdValue)
        {
            if (msg == "Stage")
            {
                // The three values travel as shell navigation parameters under these keys.
                var toDisplay = new Dictionary<string, object?>();
                toDisplay.Add("GoToSelectedChildId", familyMemberMobileIdValue);
                toDisplay.Add("GoToStage", stageValue);
                toDisplay.Add("GoToPeriod", periodValue);

                // The leading "//" makes this an absolute shell route, so it replaces the current
                // navigation stack instead of pushing onto it.
                await Shell.Current.GoToAsync("//Stages", toDisplay);
            }
            else
            {
                var currentPage = Shell.Current?.CurrentPage;
                if (currentPage is NotificationsView)
                {
                    if (currentPage.BindingContext != null)
                    {
                        // The binding context is cast directly, so it has to be a
                        // NotificationsViewModel for this refresh to run.
                        await ((NotificationsViewModel)currentPage.BindingContext).RefreshAsync(TsViewState.Working);
                    }
                }
                else if (currentPage is StoryView && msg == PushNotificationTyp.Message.ToString())
                {
                    //refresh the alert count, since story view is show...
                    if (currentPage.BindingContext != null)
                    {
                        await ((StoryViewModel)currentPage.BindingContext).UpdateNotificationCount();
                    }
                }
                else
                {
                    // When no open page can refresh in place, a messenger message asks for the
                    // Notifications page in the StoryFlow tab.
                    WeakReferenceMessenger.Default.Send(new TmAppShellNavigateMessage(new TmAppShellNavigateData() { Tab = "StoryFlow", NavigateToPage = "Notifications" }));
                }
            }
        }

        /// <summary>
        /// Refreshes in-app notifications only while the state is Working; OnSleep sets SignOff and
        /// TryAutoLoginAndInitApp sets Working again.
        /// </summary>
        private static async void Current_NotificationReceived(object? sender, Plugin.Firebase.CloudMessaging.EventArgs.FCMNotificationReceivedEventArgs e)
        {
            //Only update the notification view if not sign off or waiting to initialize...
            if (BramezoGlobals.ApplicationState == ApplicationState.Working)
            {
                //update notifications, if the data is existing or existing to earlier...
                var inAppNotificationService = ServiceHelper.GetService<IInAppNotificationService>();
                await inAppNotificationService.UpdateNotifications();
            }
        }

        /// <summary>
        /// Picks the root page after a start or resume and returns false only when a due silent
        /// login fails. The first block sends users without a token or user id to the welcome or
        /// country page. The second renews the token and then routes on onboarding or installs
        /// AppShell.
        /// </summary>
        private async Task<bool> InitApp(bool fromResume)
        {
            BramezoGlobals.StartupErrors.Clear();

            try
            {
                // On resume an inactivated account keeps whatever page is showing.
                if (fromResume && memberService.GetUserDetails().IsAccountInactivated)
                {
                    return true;
                }

                // An empty token or a user id of 0 counts as signed out; a stored country leads to
                // the welcome page, and an undefined one to country selection.
                if (string.IsNullOrEmpty(settingsService.AuthAccessToken) || settingsService.CurrentGbwUserId == 0)
                {
                    if (settingsService.UserCountry != CountryEnum.Undefined)
                    {
                        await platformFunctions.ReplaceRootViewAsync(new ShellContent { Content = new WelcomeView(ServiceHelper.GetService<WelcomeViewModel>()) });
                    }
                    else
                    {
                        await platformFunctions.ReplaceRootViewAsync(new ShellContent { Content = new CountrySelectionView(ServiceHelper.GetService<CountrySelectionViewModel>()) });
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                // A failure while reading the user state clears the token, and execution goes on
                // into the renewal block below.
                settingsService.AuthAccessToken = "";
            }

            try
            {
                // Renews when the token expires within 20 hours and a password is stored; for
                // example an expiry of 18:00 tomorrow minus 20 hours is 22:00 today, so a check at
                // 23:00 today renews.
                if (settingsService.AuthAccessTokenExpire.AddHours(-20) < DateTime.Now && !string.IsNullOrEmpty(settingsService.LoginUserPassword))
                {
                    //fornya inloggningen...
                    var loggedIn = await memberService.SilentLogin(true);
                    if (!loggedIn)
                    {
                        return false;
                    }
                }

                // Users who have not finished onboarding are left to the member service, which
                // chooses the page from their status.
                if (!memberService.GetUserDetails().IsOnboarded)
                {
                    await memberService.NavigateOnUserStatus(fromResume);
                    return true;
                }

                // A cold start, or a resume after a lockdown prompt, gets a fresh AppShell; a
                // plain resume keeps the existing shell and its navigation state.
                if (!fromResume || BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus)
                {
                    if (Current != null)
                    {
                        Windows[0].Page = new AppShell();
                    }

                    BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = false;
                }
            }
            catch (Exception ex)
            {
                logService.ReportError(ex, "Error in initApp");

                if (Current != null)
                {
                    // Any error while renewing or routing falls back to the start-up shell after
                    // logging.
                    Windows[0].Page = new StartupShell();
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the internet check, then the backend check, then a silent reload of the user, and
        /// after that the start-up InitApp and push token registration.
        /// </summary>
        protected override async void OnStart()
        {
            androidResumed = true;
            BramezoGlobals.LastOnStart = DateTime.Now;

            //No internet...
            if (!await CheckInternetStatus())
            {
                // Either check has already put up its prompt and set the lockdown flag, so
                // start-up stops here until the prompt's own retry path runs.
                return;
            }

            //Connected to backend and valid...
            if (!await CheckBackendStatus(true))
            {
                return;
            }

            //Can it login with the saved username and password without need for password (2Fa)...
            bool loggedIn = await memberService.SilentReloadUserData(false);

            if (!loggedIn)
            {
                // Clearing the token makes InitApp treat the user as signed out.
                settingsService.AuthAccessToken = "";
            }

            notificationService.UpdateOptOutForNotificationsFromOs();

            if (Windows.Count > 0 && Windows[0].Page != null)
            {
                var shell = Windows[0].Page as Shell;
                // InitApp runs here only while the start-up splash view is the current shell page.
                if (shell != null && shell.CurrentPage is StartupBrivanoView)
                {
                    //Wait for the lottie to be done...
                    while (BramezoGlobals.LottieAnimationDone == false)
                    {
                        // Polls every 300 ms, with no time limit, until the animation reports
                        // done.
                        await Task.Delay(300);
                    }

                    // Reset so that the next start waits for its own animation.
                    BramezoGlobals.LottieAnimationDone = false;

                    await InitApp(false);
                }
            }

            // A user id of default (0) means no signed-in user, so no push token is registered.
            if (memberService.GetUserDetails().GbwUserId != default)
            {
                // Item1 of the result gates the registration, and Item2 is passed on together with
                // the user's email.
                var toptReturn = await notificationService.ValidateNotificationConfig();
                if (toptReturn.Item1)
                {
                    //Registrer tokenet straight away...
                    await notificationService.RegisterFcmTokenIfNeeded(toptReturn.Item2, memberService.GetUserDetails().Email);
                }
            }
        }

        /// <summary>
        /// Waits until androidResumed is true, repeats the internet and backend checks, then
        /// reloads the user; only a successful reload broadcasts the resume message.
        /// </summary>
        protected override async void OnResume()
        {
            await Task.Delay(100); //ok guard if the android app is backgrounded..., and instantly on-resumed again without android actually stopping in background...

            // Polls every 250 ms until the flag is true again.
            while (!androidResumed)
            {
                await Task.Delay(250);
            }

            BramezoGlobals.LastOnResume = DateTime.Now;

            //No internet...
            if (!await CheckInternetStatus())
            {
                return;
            }

            //Connected to backend and valid...
            if (!await CheckBackendStatus(false))
            {
                return;
            }

            // The keep-screen-on request is applied again on each resume while the global flag is
            // set.
            if (BramezoGlobals.KeepScreenOn == true)
            {
                platformFunctions.KeepScreenOn(true);
            }

            // False means the silent reload failed with no prompt on screen, so no resume message
            // goes out.
            if (! await TryAutoLoginAndInitApp())
            {
                return;
            }

            WeakReferenceMessenger.Default.Send(new TsAppResumeMessage(true));
        }

        protected override async void OnSleep()
        {
            BramezoGlobals.LastOnSleep = DateTime.Now;

            WeakReferenceMessenger.Default.Send(new TsAppSleepMessage(true));

            //Update LastUserActivity....
            if (!string.IsNullOrEmpty(settingsService.AuthAccessToken) && internetConnectionHelper.InternetAccess())
            {
                await memberService.LastUserActivity();
            }

            // Set last, so a push that arrives after this skips the notification refresh until a
            // resume sets Working again.
            BramezoGlobals.ApplicationState = ApplicationState.SignOff;
        }

        /// <summary>
        /// Logs the size of each file in the platform's image cache folder, largest first, together
        /// with the total.
        /// </summary>
        private void CheckSizeImageCachingFiles()
        {
            try
            {
                var folderPath = Path.Combine(FileSystem.CacheDirectory, "com.microsoft.maui");
                var pathList = new ObservableCollection<FileStats>();

                if (Directory.Exists(folderPath))
                {
                    var pics = Directory.EnumerateFiles(folderPath);
                    foreach (var pic in pics)
                    {
                        // The whole file is read only to get its length.
                        var rawdata = File.ReadAllBytes(pic);

                        // Sizes are whole kilobytes by integer division; for example 2,500 bytes
                        // is logged as 2 KB and 999 bytes as 0.
                        pathList.Add(new FileStats()
                        {
                            Name = pic,
                            Size = (int)rawdata.Length / 1000
                        });
                    }
                }

                var ordered = pathList.OrderByDescending(x => x.Size);

                logService.ConsoleWriteLineDebug("Image Cache Analyze:");
                logService.ConsoleWriteLineDebug($"Total Size:{pathList.Sum(x => x.Size)} KB");
                foreach (var item in ordered)
                {
                    logService.ConsoleWriteLineDebug("Size:" + item.Size.ToString() + "KB. Name:" + item.Name);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Checks once a second, with no time limit, for the first window's page to be an AppShell,
        /// and returns true once it is.
        /// </summary>
        private static async Task<bool> WaitForMainPageToBeAppShell()
        {
            var mainIsAppShell = false;

            while (!mainIsAppShell)
            {
                var currentApp = Current;
                if (currentApp != null && currentApp.Windows != null && currentApp.Windows.Count > 0 && Current.Windows[0].Page is AppShell)
                {
                    mainIsAppShell = true;
                    break;
                }

                mainIsAppShell = false;

                await Task.Delay(1000);
            }

            return mainIsAppShell;
        }

        /// <summary>
        /// Each access builds a new Command around OnResumedInternet; the no-internet prompt's
        /// button uses it.
        /// </summary>
        private static ICommand CheckInternetCommand => new Command(OnResumedInternet);

        /// <summary>
        /// Runs when the user presses Try Again on the no-internet prompt: both checks run again,
        /// then the same reload and InitApp as a resume, though without the resume message.
        /// </summary>
        private static async void OnResumedInternet()
        {
            //No internet...
            if (!await CheckInternetStatus())
            {
                return;
            }

            //Connected to backend and valid...
            if (!await CheckBackendStatus(false))
            {
                return;
            }

            await TryAutoLoginAndInitApp();
        }

        /// <summary>
        /// Reloads user data silently. While the maintenance or backend page is showing (a root that
        /// is no Shell), the app restarts through the start-up shell and a full InitApp; otherwise a
        /// failed reload returns false without changing the page. On success the app is marked
        /// Working and the push token is registered.
        /// </summary>
        private static async Task<bool> TryAutoLoginAndInitApp()
        {
            var memberService = ServiceHelper.GetService<IMemberService>();
            var notificationService = ServiceHelper.GetService<INotificationService>();
            // Computed before the reload, so it reflects the page that was on screen when the
            // retry began.
            var backendPageShown = BramezoGlobals.App != null && ((App)BramezoGlobals.App).Windows[0].Page is NavigationPage && ((NavigationPage)((App)BramezoGlobals.App).Windows[0].Page).CurrentPage is BackendServicePromptView;

            if (!await memberService.SilentReloadUserData(true) || backendPageShown)
            {
                //Its maintainence...its lets go
                if (backendPageShown)
                {
                    // A new start-up shell is set on the main thread, and after a one-second pause
                    // InitApp(false) builds the full AppShell again.
                    await MainThread.InvokeOnMainThreadAsync(() => { ((App)BramezoGlobals.App).Windows[0].Page = new StartupShell(); });
                    await Task.Delay(1000);
                    if (BramezoGlobals.App != null)
                    {
                        await ((App)BramezoGlobals.App).InitApp(false);
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (BramezoGlobals.App != null)
                {
                    // After a successful reload, InitApp(true) keeps the current shell unless a
                    // lockdown prompt was shown before.
                    await ((App)BramezoGlobals.App).InitApp(true);
                }
            }

            // Working is set on both success paths, which turns the received-notification refresh
            // back on.
            BramezoGlobals.ApplicationState = ApplicationState.Working;

            if (memberService.GetUserDetails().GbwUserId != 0)
            {
                var toptReturn = await notificationService.ValidateNotificationConfig();
                if (toptReturn.Item1)
                {
                    await notificationService.RegisterFcmTokenIfNeeded(toptReturn.Item2, memberService.GetUserDetails().Email);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs synchronously and wraps its answer in a completed task. Without internet it shows a
        /// prompt whose Try Again button runs OnResumedInternet, sets the lockdown flag and returns
        /// false.
        /// </summary>
        private static Task<bool> CheckInternetStatus()
        {
            var internetConnectionHelper = ServiceHelper.GetService<IInternetConnectionHelper>();

            if (!internetConnectionHelper.InternetAccess())
            {
                BramezoGlobals.BackendStatus = new BackendStatus()
                {
                    HeaderTitle = TmResources.No_Internet,
                    SeviceMessage = TmResources.You_Need_An_Internet_Connection_To_Use_This_App
                };

                if (BramezoGlobals.App != null)
                {
                    var pv = new BackendServicePromptView(false, false, AppResources.Try_Again)
                    {
                        PressedCommand = CheckInternetCommand
                    };

                    ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(pv);
                }

                BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = true;

                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns true when the app may go on, and false after it has put up a configuration,
        /// force-update, service-mode or server-error page. On success it also points the REST
        /// client at the backend's API address with fresh headers.
        /// </summary>
        public static async Task<bool> CheckBackendStatus(bool fromOnStart)
        {
            var backendStatusService = ServiceHelper.GetService<IBackendStatusService>();
            var settingsService = ServiceHelper.GetService<ISettingsService>();

            // With -1 the one-time popup is always shown on start; on resume the id seen last time
            // is used instead.
            var lastOneTimeMessageId = -1;

            // Without backend status settings the request cannot be built, so a configuration
            // error page is shown.
            if (BramezoGlobals.AppSettings == null || BramezoGlobals.AppSettings.BackendStatus == null)
            {
                BramezoGlobals.BackendStatus = new BackendStatus()
                {
                    HeaderTitle = TmResources.Configuration_Error,
                    SeviceMessage = TmResources.Configuration_Error
                };

                if (BramezoGlobals.App != null)
                {
                    ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(new BackendServicePromptView(true, false));
                }

                BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = true;

                return false;
            }

            if (!fromOnStart && BramezoGlobals.BackendStatus != null)
            {
                // Captured before BackendStatus is overwritten by the new result, so the
                // comparison in case 2 sees the previously shown message.
                lastOneTimeMessageId = BramezoGlobals.BackendStatus.OneTimeMessageId;
            }

            // This key authenticates the status request itself; the API calls later get their own
            // key from the status result.
            var apimkeyHeaders = new Dictionary<string, string>()
            {
                { "Ocp-Apim-Subscription-Key", BramezoGlobals.AppSettings.BackendStatus.ApimKey}
            };

            // Undefined and EnglishGlobal are sent as Sweden; any platform other than iOS reports
            // "droid".
            var requestHeaders = new Dictionary<string, string> {
            { "country", (settingsService.UserCountry == CountryEnum.Undefined || settingsService.UserCountry == CountryEnum.EnglishGlobal) ? CountryEnum.Sweden.ToString() : settingsService.UserCountry.ToString() },
            { "appversion", AppInfo.VersionString },
            { "ostype", DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : "droid" }};

            //STATUS...
            var resultBkgStatus = await backendStatusService.CheckBackEndServiceAsync(
                BramezoGlobals.AppSettings.BackendStatus, 
                apimkeyHeaders, 
                requestHeaders, 
                AppInfo.Version, true);

            if (resultBkgStatus != null && resultBkgStatus.WasSuccessful && resultBkgStatus.Model != null)
            {
                //set the status variable...
                BramezoGlobals.BackendStatus = resultBkgStatus.Model;

                var restClient = ServiceHelper.GetService<IMyRestClient>();
                var ipAddressManager = ServiceHelper.GetService<IIpAddressManager>();

                // All API requests get the key, the market key and the device's IP address from
                // the status result.
                var apiHeaders = new Dictionary<string, string>()
                {
                    { "Ocp-Apim-Subscription-Key", BramezoGlobals.BackendStatus.Apim },
                    { "X-MarketKey", BramezoGlobals.BackendStatus.MarketKey },
                    { "X-Forwarded-For", ipAddressManager.GetIpAddress()},
                };
                // Authorization is added only when a token exists, so calls made before sign-in go
                // without it.
                if (!string.IsNullOrEmpty(settingsService.AuthAccessToken))
                {
                    apiHeaders.Add("Authorization", "Bearer " + settingsService.AuthAccessToken);
                }

                restClient.ApiSettings = new ApiSettings()
                {
                    DefaultRequestHeaders = apiHeaders,
                    BaseUrl = BramezoGlobals.BackendStatus.ApiUrl,
                };

                // ReInit runs after the new settings are assigned, so that the client picks up the
                // new base URL and headers.
                await restClient.ReInit();

                WeakReferenceMessenger.Default.Send(new TmServerStatusUpdateMessage(resultBkgStatus.Model));

                if (resultBkgStatus.Model.AppVersionToLow)
                {
                    if (BramezoGlobals.App != null)
                    {
                        try
                        {
                            var assembly = typeof(App).GetTypeInfo().Assembly;
                            // The image source lambda hands back this one opened stream each time
                            // the image asks for it.
                            Stream stream = assembly.GetManifestResourceStream("GarriTix.Resources.EmbeddedImages.brivano_logo_large.png")!;

                            var pv = new ForceUpdateAppPromptView
                            {
                                TitleText = AppResources.New_Version_Available,
                                SubTitleText = AppResources.To_Continue_To_Use_The_App_And_More,
                                ButtonText = AppResources.Update_The_App,
                                ImageVisible = false,
                                AppTitleVisible = false,
                                BottomImage = ImageSource.FromStream(() => stream)
                            };

                            ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(pv);
                        }
                        catch (Exception e)
                        {
                            ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(new ForceUpdateAppPromptView());
                        }
                    }

                    // The force-update page blocks further use; returning false stops the start or
                    // resume sequence.
                    BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = true;

                    return false;
                }
                else
                {
                    if (resultBkgStatus.Model.SeviceModeOn)
                    {
                        // Service mode type 1 locks the app behind the service prompt; type 2 only
                        // shows a message and lets the app continue; any other type continues
                        // silently.
                        switch (resultBkgStatus.Model.SeviceModeType)
                        {
                            case 1:
                                {
                                    if (BramezoGlobals.App != null)
                                    {
                                        ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(new BackendServicePromptView(true, false));
                                    }

                                    BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = true;

                                    return false;
                                }
                            case 2:
                                {
                                    //show one-time-popup...
                                    if (lastOneTimeMessageId != resultBkgStatus.Model.OneTimeMessageId)
                                    {
                                        await ServiceHelper.GetService<IDialogService>().ShowAlertAsync(
                                            resultBkgStatus.Model.SeviceMessage,
                                            resultBkgStatus.Model.HeaderTitle,
                                            AppResources.Ok);
                                    }

                                    break;
                                }

                            default:
                                break;
                        }
                    }

                    return true;
                }
            }
            else
            {
                // A failed, unsuccessful or empty result becomes a server error page with the
                // lockdown flag set.
                BramezoGlobals.BackendStatus = new BackendStatus()
                {
                    HeaderTitle = TmResources.Server_Error,
                    SeviceMessage = TmResources.A_Error_Occurred_Please_Try_Again_Later
                };

                if (BramezoGlobals.App != null)
                {
                    ((Application)BramezoGlobals.App).Windows[0].Page = new NavigationPage(new BackendServicePromptView(true, false));
                }

                BramezoGlobals.ApplicationLockdownNoInternetOrBackendStatus = true;

                return false;
            }
        }
    }

    /// <summary>
    /// Holds one cache file's path and its size in whole kilobytes, for the cache-size log.
    /// </summary>
    public class FileStats
    {
        public string Name { get; init; } = "";
        public int Size { get; init; } = 0;
    }
}
