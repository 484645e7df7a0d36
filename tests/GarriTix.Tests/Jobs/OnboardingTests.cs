/*
 * Drives the start, login, onboarding and lifecycle jobs against an app session and its backend
 * store, checking the current page, the onboarding step, the host's log lines and the store's
 * records. Helpers add a member with a given status and a family, log in from whichever start page
 * is showing, read the current onboarding template step, poll until a condition holds, and take
 * the link from the last mail sent to an address. StartAgain disposes the first host and starts a
 * second one on the same data directory and backend URL, for the tests that need a restart.
 * Connectivity.Current is swapped through reflection and put back in a finally block.
 */
using System.Net.Http;
using AndroidHost;
using ClubApi;
using EvriLia.Shared;
using EvriLia.Shared.ViewModels;
using GarriTix.Helpers;
using GarriTix.Tests.App;
using GarriTix.ViewModels.OnBoarding;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Xunit;

namespace GarriTix.Tests.Jobs;

// Jobs J01-J10 (start, log in, onboarding, blocking screens) and J67-J74 (session, lifecycle, push, analytics, the backend's modules).
[Collection("App")]
public class OnboardingTests
{
    /// <summary>
    /// Prefix of the onboarding template's item path, which set commands use to reach the step's
    /// fields.
    /// </summary>
    const string T = "SelectedTemplateType.Item.";

    /// <summary>
    /// Stores the member under its id with a new family; the status given decides where login
    /// lands, and each test asserts the page or step it expects for its value.
    /// </summary>
    internal static Member AddMember(AppSession app, int status, string email = "eva.berg@example.se")
    {
        var m = new Member { Id = app.Store.NewId(), ProfileId = app.Store.NewId(), Email = email, Password = "Secret123", First = "Eva", Last = "Berg", Status = status };
        app.Store.Members[m.Id] = m;
        app.Store.NewFamily(m);
        return m;
    }

    /// <summary>
    /// Steps forward only from the country page or the welcome page when one of them is showing,
    /// then fills e-mail and password and signs in; a password given here replaces the member's
    /// stored one.
    /// </summary>
    internal static void LogIn(AppSession app, Member m, string password = null)
    {
        if (app.Page == "CountrySelectionView") app.Do("do SwedenCommand");
        if (app.Page == "WelcomeView") app.Do("do LoginCommand");
        app.Do("set Email.Value " + m.Email);
        app.Do("set Password.Value " + (password ?? m.Password));
        app.Do("do SignInCommand");
    }

    /// <summary>
    /// Reads the current page's binding context on the UI thread and casts its selected template
    /// type to the onboarding enum; the cast throws if that context is not a TemplateBaseViewModel.
    /// </summary>
    internal static OnboardingTemplateTypeEnum Step(AppSession app) =>
        app.Host.Run(() => (OnboardingTemplateTypeEnum)((TemplateBaseViewModel)app.Host.CurrentPage.BindingContext).SelectedTemplateType.TemplateType);

    internal static void WaitFor(AppSession app, Func<bool> done, int seconds = 15)
    {
        // Polls every 100 ms for up to the given seconds, then waits for the host to go idle; a
        // timeout does not fail here, so the caller's assert reports it.
        for (var i = 0; i < seconds * 10 && !done(); i++) Thread.Sleep(100);
        app.Host.WaitIdle();
    }

    /// <summary>
    /// Takes the last mail to the address and returns everything from the first http to the end, so
    /// the link must be the mail's tail.
    /// </summary>
    static string Link(AppSession app, string to) { var mail = app.Store.Mails.Last(x => x.StartsWith($"MAIL to {to}:")); return mail[mail.IndexOf("http")..]; }

    [Fact]
    public void J01_ChoosingDenmarkSwitchesLanguageAndMarket()
    {
        using var app = AppSession.Start();
        Assert.Equal("CountrySelectionView", app.Page);
        app.Do("do DenmarkCommand");
        Assert.Equal("WelcomeView", app.Page);
        Assert.Equal("da-DK", BramezoGlobals.LanguageCode);
        Assert.Equal("denmark", BramezoGlobals.BackendStatus.MarketKey);
        Assert.True(((WelcomeViewModel)app.Host.CurrentPage.BindingContext).ShowBackButton);
    }

    [Fact]
    public void J02_WelcomeLeadsToJoinAndToLogIn()
    {
        using var app = AppSession.Start();
        app.Do("do SwedenCommand");
        app.Do("do JoinGarriTixCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.CreateAccount, Step(app));
        app.Do("do NavBackCommand");
        Assert.Equal("WelcomeView", app.Page);
        app.Do("do LoginCommand");
        Assert.Equal("LoginView", app.Page);
    }

    [Fact]
    public void J03_WrongPasswordIsToldThenTheRightOneOpensTheTabsAndRegistersTheDevice()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 2);
        LogIn(app, m, "Wrong123");
        // The wrong password raises an alert with the backend's message and an Ok button, and the
        // page stays on login.
        Assert.Equal("ALERT : Wrong e-mail address or password. [Ok]", app.Host.OpenDialog);
        app.Do("answer Ok");
        Assert.Equal("LoginView", app.Page);
        app.Do("set Password.Value " + m.Password);
        app.Do("do SignInCommand");
        Assert.Equal("StoryView", app.Page);
        // The right password opens the story tab and stores a device for the member.
        Assert.Contains(app.Store.Devices.Values, d => d.User == m.Id);
    }

    // Types into the page's only entry field, as the user does.
    static void Type(AppSession app, string text) => app.Host.Run(() =>
    {
        // Single throws when the page holds no TmEntry or more than one; the text goes to the
        // inner Entry named EntryCtl.
        var entry = ((IVisualTreeElement)app.Host.CurrentPage).GetVisualTreeDescendants().OfType<EvriLia.Maui.Controls.TmEntry>().Single();
        entry.FindByName<Entry>("EntryCtl").Text = text;
    });

    [Fact]
    public void J04_ResetMailLinkSetsANewPasswordThatLogsIn()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 2);
        app.Do("do SwedenCommand");
        app.Do("do LoginCommand");
        app.Do("do SendResetPasswordRequestCommand");
        // A misspelt address is typed first to raise the unknown-address alert.
        Type(app, "eva.berg@exampel.se");
        app.Do("tap Mail Me");
        Assert.StartsWith("ALERT : Unknown e-mail address.", app.Host.OpenDialog);
        app.Do("answer Ok");
        Type(app, m.Email);
        app.Do("wait 2100"); // the button takes one tap in two seconds
        app.Do("tap Mail Me");
        Assert.StartsWith("ALERT : Please Check You Email", app.Host.OpenDialog);
        app.Do("answer Ok");
        Assert.Equal("LoginView", app.Page);
        // The reset link from the mail receives a direct post of the new password, as a browser
        // form would send it; a success status is required.
        using (var http = new HttpClient())
            Assert.True(http.PostAsync(Link(app, m.Email), new FormUrlEncodedContent(new Dictionary<string, string> { ["password"] = "NewSecret456" })).Result.IsSuccessStatusCode);
        LogIn(app, m, "NewSecret456");
        Assert.Equal("StoryView", app.Page);
    }

    [Fact]
    public void J05_NewAccountWaitsForTheConfirmLinkAtTheCorrectedAddress()
    {
        using var app = AppSession.Start();
        app.Do("do SwedenCommand");
        app.Do("do JoinGarriTixCommand");
        app.Do($"set {T}FirstName.Value Eva");
        app.Do($"set {T}LastName.Value Berg");
        app.Do($"set {T}Email.Value eva.berg@exampel.se");
        app.Do($"set {T}Password.Value Secret123");
        app.Do($"set {T}AgreementChecked true");
        app.Do("do TemplateNextCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.VerifyAccount, Step(app));
        // Skipping the verify step asks for the address again; an invalid answer raises an alert,
        // and after Cancel the skip is repeated with the corrected address.
        app.Do("do TemplateSkipCommand");
        app.Do("answer eva.berg@example");
        Assert.StartsWith("ALERT : Please Enter A Valid Email", app.Host.OpenDialog);
        app.Do("answer Cancel");
        app.Do("do TemplateSkipCommand");
        app.Do("answer eva.berg@example.se");
        var m = app.Store.ByEmail("eva.berg@example.se");
        // The new member is stored under the corrected address and has status 0 before its link is
        // opened.
        Assert.Equal(0, m.Status);
        // Opening the confirm link from the mail confirms the account; the app then leaves the
        // verify step by itself, which WaitFor polls for.
        using (var http = new HttpClient())
            Assert.Contains("is confirmed", http.GetStringAsync(Link(app, m.Email)).Result);
        WaitFor(app, () => Step(app) != OnboardingTemplateTypeEnum.VerifyAccount);
        Assert.Equal(OnboardingTemplateTypeEnum.CreatedJoinFamily, Step(app));
        using var second = StartAgain(app); // the stored login is the corrected address
        Assert.Equal("OnboardingTemplateView", second.CurrentPage.GetType().Name);
    }

    [Fact]
    public void J06_FamilyWithPregnancyChildPartnerInviteAndAddress()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 1);
        LogIn(app, m);
        Assert.Equal(OnboardingTemplateTypeEnum.CreatedJoinFamily, Step(app));
        app.Do("do TemplateNextCommand");
        // A due date 400 days ahead is refused with an alert, while 90 days ahead is accepted.
        app.Do($"set {T}ChildDate {DateTime.Today.AddDays(400):yyyy-MM-dd}");
        app.Do("do TemplateNextCommand");
        Assert.StartsWith("ALERT : The due date must be within", app.Host.OpenDialog);
        app.Do("answer Ok");
        var due = DateTime.Today.AddDays(90);
        app.Do($"set {T}ChildDate {due:yyyy-MM-dd}");
        app.Do("do TemplateNextCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.Children, Step(app));
        app.Do($"set {T}Children[0].ChildName Lisa");
        app.Do($"set {T}Children[0].BirthDate {DateTime.Today.AddYears(-2):yyyy-MM-dd}");
        app.Do("do TemplateNextCommand");
        app.Do($"set {T}Email.Value partner@example.se");
        app.Do("do TemplateNextCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.AdditionalInfo, Step(app));
        app.Do($"set {T}Address.Value Storgatan 1");
        app.Do($"set {T}PostalCode.Value 11122");
        app.Do($"set {T}City.Value Stockholm");
        app.Do("do TemplateNextCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.Notification, Step(app));
        var kids = app.Store.Fam(m).Kids;
        // The pregnancy is stored as the child with id 1000, with the due date as its birth date;
        // the other child is the one entered.
        Assert.Equal(due, kids.Single(k => k.ChildId == 1000).BirthDate.Date);
        Assert.Equal("Lisa", kids.Single(k => k.ChildId != 1000).Name);
        Assert.Contains(app.Store.Invites, i => i.From == m.Id && i.To == "partner@example.se");
        Assert.Equal(("Storgatan 1", "11122", "Stockholm", 2), (m.Street, m.PostalCode, m.City, m.Status));
    }

    [Fact]
    public void J06_ChildrenEnteredAfterSkippingThePregnancyAreRegistered()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 1);
        LogIn(app, m);
        app.Do("do TemplateNextCommand");
        // Skipping on the pregnancy step goes to the children step, and the second skip passes
        // over the partner invite.
        app.Do("do TemplateSkipCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.Children, Step(app));
        app.Do($"set {T}Children[0].ChildName Lisa");
        app.Do($"set {T}Children[0].BirthDate {DateTime.Today.AddYears(-2):yyyy-MM-dd}");
        app.Do("do TemplateNextCommand");
        app.Do("do TemplateSkipCommand");
        app.Do($"set {T}Address.Value Storgatan 1");
        app.Do($"set {T}PostalCode.Value 11122");
        app.Do($"set {T}City.Value Stockholm");
        app.Do("do TemplateNextCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.Notification, Step(app));
        // Only the entered child is stored, with no pregnancy child.
        Assert.Equal("Lisa", app.Store.Fam(m).Kids.Single().Name);
    }

    [Fact]
    public void J07_TurningOnNotificationsRegistersTheDeviceAndOpensTheTabs()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 6);
        LogIn(app, m);
        Assert.Equal(OnboardingTemplateTypeEnum.AdditionalInfo, Step(app));
        app.Do("do TemplateSkipCommand");
        Assert.Equal(OnboardingTemplateTypeEnum.Notification, Step(app));
        app.Do("do TemplateNextCommand");
        Assert.Equal("StoryView", app.Page);
        Assert.Equal(2, m.Status);
        // The member's device is stored with the host's token, and the
        // has_opt_out_for_notifications preference reads 1.
        Assert.Contains(app.Store.Devices.Values, d => d.User == m.Id && d.Token == "standin-device-token-0001");
        Assert.Equal(1, Preferences.Get("has_opt_out_for_notifications", 0));
    }

    [Fact]
    public void J08_ReconsentOpensTheTermsPageAndLetsInOnceAccepted()
    {
        using var app = AppSession.Start();
        var m = AddMember(app, 2);
        m.Reconsent = true;
        LogIn(app, m);
        Assert.StartsWith("ALERT : Our membership terms have changed", app.Host.OpenDialog);
        app.Do("answer Ok");
        Assert.Equal("ReconsentView", app.Page);
        // The terms page is opened as an OPEN log line; its URL, after the OPEN prefix, is fetched
        // to accept the terms.
        var page = app.Host.Lines.Single(l => l.StartsWith("OPEN ") && l.Contains("/reconsent/"))[5..];
        using (var browser = new HttpClient())
            Assert.Contains("You have accepted the new membership terms", browser.GetStringAsync(page).Result);
        // Sleeping and resuming makes the app check the member again and let them in once the
        // terms are accepted.
        app.Do("sleep");
        app.Do("resume");
        Assert.Equal("StoryView", app.Page);
    }

    [Fact]
    public void J09_TermsAreShownFromTheCreateAccountStep()
    {
        using var app = AppSession.Start();
        app.Do("do SwedenCommand");
        app.Do("do JoinGarriTixCommand");
        app.Do("do ShowTermsCommand");
        Assert.Equal("TermsView", app.Page);
        Assert.Contains("<h1>Membership terms</h1>", ((TermsViewModel)app.Host.CurrentPage.BindingContext).Details);
    }

    sealed class Network : IConnectivity
    {
        public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.None;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    [Fact]
    public void J10_NoInternetOnResumeBlocksUntilTryAgainFindsIt()
    {
        using var app = AppSession.StartLoggedIn();
        var network = new Network();
        // Connectivity.SetCurrent is not public, so reflection finds it to put this network in
        // place of the phone's; the original is restored in finally because Connectivity.Current
        // is shared by every later test.
        var setCurrent = typeof(Connectivity).GetMethod("SetCurrent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var phone = Connectivity.Current;
        setCurrent.Invoke(null, [network]);
        try
        {
            // Resuming with no network blocks on the backend prompt; once the network returns, Try
            // Again leads back to the tabs.
            app.Do("sleep");
            app.Do("resume");
            Assert.Equal("BackendServicePromptView", app.Page);
            network.NetworkAccess = NetworkAccess.Internet;
            app.Do("tap Try Again");
            WaitFor(app, () => app.Page == "StoryView");
            Assert.Equal("StoryView", app.Page);
        }
        finally
        {
            setCurrent.Invoke(null, [phone]);
        }
    }

    [Theory]
    [InlineData("maintenance", "BackendServicePromptView")]
    [InlineData("old version", "ForceUpdateAppPromptView")]
    public void J10_BackendStatusBlocksOnResume(string status, string page)
    {
        using var app = AppSession.Start();
        if (status == "maintenance") // a new install blocked before anyone logs in: lifted, the country page shows
        {
            app.Store.ServiceModeType = 1;
            app.Do("sleep");
            app.Do("resume");
            Assert.Equal(page, app.Page);
            app.Store.ServiceModeType = 0;
            app.Do("sleep");
            app.Do("resume");
            Assert.Equal("CountrySelectionView", app.Page);
        }
        // Both cases then log in and block a member: maintenance through service mode and a
        // message, an old version through a minimum version above the app's.
        LogIn(app, AddMember(app, 2));
        if (status == "maintenance") (app.Store.ServiceModeType, app.Store.ServiceMessage) = (1, "We are upgrading.");
        else app.Store.MinAppVersion = "99.0.0";
        app.Do("sleep");
        app.Do("resume");
        Assert.Equal(page, app.Page);
        if (status == "old version")
        {
            // The update prompt's store button opens the Google store URL from the app settings.
            app.Do("tap AppStoreButton");
            Assert.Contains("OPEN " + BramezoGlobals.AppSettings.AppStore.GoogleUrl, app.Host.Lines);
        }
        (app.Store.ServiceModeType, app.Store.MinAppVersion) = (0, "1.0.0");
        app.Do("sleep");
        app.Do("resume");
        Assert.Equal("StoryView", app.Page);
    }

    // The app closed and started again on the same data.
    static HostRuntime StartAgain(AppSession app)
    {
        // The parent of the data directory goes to the new host so it reuses the stored data; the
        // backend URL is read before the first host is disposed.
        var dataDir = Path.GetDirectoryName(FileSystem.Current.AppDataDirectory);
        var url = BramezoGlobals.AppSettings.BackendStatus.BaseUrl;
        app.Host.Dispose();
        var second = new HostRuntime();
        second.Start(() =>
        {
            var maui = MauiProgram.CreateMauiApp();
            // The backend URL is written back after CreateMauiApp has built the app, so the
            // restarted app talks to the same backend.
            BramezoGlobals.AppSettings.BackendStatus.BaseUrl = url;
            return maui;
        }, dataDir);
        second.WaitIdle();
        return second;
    }

    [Fact]
    public void J67_J69_SecondStartWithTheStoredLoginGoesStraightToTheTabs()
    {
        using var app = AppSession.StartLoggedIn();
        using var second = StartAgain(app);
        Assert.Equal("StoryView", second.CurrentPage.GetType().Name);
        // Neither the login page nor the welcome page appears in the second host's log, so the
        // stored login led straight to the tabs.
        Assert.DoesNotContain(second.Lines, l => l.Contains("LoginView") || l.Contains("WelcomeView"));
    }

    [Fact]
    public void J70_SleepRecordsTheUserActivity()
    {
        using var app = AppSession.StartLoggedIn();
        // LastActivity is reset so the assert passes only if sleeping writes a fresh time within
        // the last minute.
        app.Member.LastActivity = DateTime.MinValue;
        app.Do("sleep");
        Assert.True(app.Member.LastActivity > DateTime.Now.AddMinutes(-1));
        app.Do("resume");
        Assert.Equal("StoryView", app.Page);
    }

    // Anna is in week 25; Elsa is 8 months old.
    [Theory]
    [InlineData("type=9 stage=1 period=20 familyMemberMobileId=1000", "StagesView", "Week 20")]
    [InlineData("type=10 stage=2 period=5 familyMemberMobileId={0}", "StagesView", "Month 5")]
    [InlineData("type=3", "NotificationsView", null)]
    [InlineData("stage=1 period=20", "NotificationsView", null)]
    public void J71_TappedPushOpensStagesOrNotifications(string data, string page, string shown)
    {
        using var app = AppSession.StartLoggedIn();
        var elsa = app.AddChild("Elsa", 8);
        // Where a case has {0}, the child's id fills it; the cases without type 9 or 10 open the
        // notifications page instead of stages.
        app.Do("push " + string.Format(data, elsa.ChildId));
        WaitFor(app, () => app.Page == page, 5);
        Assert.Equal(page, app.Page);
        if (shown != null)
            Assert.Equal(shown, app.Vm<ViewModels.Stage.StagesViewModel>().StagePage.Section_Info[0].SectionTitle);
    }

    [Fact]
    public void J72_ChoosingTheMarketAndLoggingInAreLogged()
    {
        using var app = AppSession.StartLoggedIn();
        // These analytics lines come from the market choice and login that StartLoggedIn performs.
        People.Saw(app, "ANALYTICS property SelectedMarket=Sweden");
        People.Saw(app, "ANALYTICS SelectedMarket Market=Sweden");
        People.Saw(app, "ANALYTICS RegisterAndLogin ActionName=LoggedIn");
    }

    [Fact]
    public void J74_ModulesTheBackendLeavesOutAreNotShown()
    {
        using var app = AppSession.Start();
        // Starts from 127 and clears the scanning, photobook and diaper game flags; the asserts
        // below check that the matching entries are not on screen.
        app.Store.ModulesAndFunctions = 127 & ~(int)(ModulesAndFunctions.ScanningView | ModulesAndFunctions.PhotobookView | ModulesAndFunctions.DiaperGame);
        LogIn(app, AddMember(app, 2)); // the market's status is read again as it is chosen
        // For a tap, Do returns the host's text, which names any element not found on screen.
        Assert.Contains("tap: My Products is not on screen", app.Do("tap My Products"));
        Assert.Contains("tap: Brivano Points Toolbar is not on screen", app.Do("tap Brivano Points Toolbar"));
        app.Do("tap More");
        Assert.Contains("tap: The Poop Game is not on screen", app.Do("tap The Poop Game"));
    }
}
