/*
 * Covers the rules the sign-in and onboarding flows depend on. Most tests start their own app
 * session in a using block, so preferences, store and navigation begin fresh each time. The
 * account test builds the model on its own. The router test writes the stored user id and local
 * status before setting user details and navigating, then waits for the host to go idle before
 * reading where it landed. Step, AddMember and LogIn come from the onboarding job tests.
 */
using System.Globalization;
using ClubApi;
using EvriLia.Shared;
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService.Models;
using GarriTix.Tests.App;
using GarriTix.ViewModels.OnBoarding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Xunit;
using static GarriTix.Tests.Jobs.OnboardingTests;

namespace GarriTix.Tests.Rules;

// Rules the start and onboarding jobs rest on: the onboarding router, the stored settings, the wizard's step order and sign-up checks.
[Collection("App")]
public class MemberRulesTests
{
    [Theory]
    [InlineData(BdpUserStatus.UnKnown, BdpLocalUserStatus.UnKnown, false, "WelcomeView")]
    [InlineData(BdpUserStatus.Registered, BdpLocalUserStatus.UnKnown, false, "VerifyAccount")]
    [InlineData(BdpUserStatus.Registered, BdpLocalUserStatus.ConfirmedMail, false, "CreatedJoinFamily")]
    [InlineData(BdpUserStatus.Registered, BdpLocalUserStatus.CreatJoinedFamilyDone, false, "WelcomeView")]
    [InlineData(BdpUserStatus.Confirmed, BdpLocalUserStatus.UnKnown, false, "CreatedJoinFamily")]
    [InlineData(BdpUserStatus.Confirmed, BdpLocalUserStatus.CreatJoinedFamilyDone, false, "Pregnancy")]
    [InlineData(BdpUserStatus.PreOnboarded, BdpLocalUserStatus.UnKnown, false, "AdditionalInfo")]
    [InlineData(BdpUserStatus.Onboarded, BdpLocalUserStatus.UnKnown, false, "AppShell")]
    [InlineData(BdpUserStatus.Onboarded, BdpLocalUserStatus.UnKnown, true, "WelcomeView")]
    [InlineData(BdpUserStatus.Locked, BdpLocalUserStatus.UnKnown, false, "WelcomeView")]
    public void NavigateOnUserStatusOpensThePlaceForTheStatus(BdpUserStatus status, BdpLocalUserStatus local, bool fromResume, string expected)
    {
        using var app = AppSession.Start();
        // Picks Sweden first, as a new user would.
        app.Do("do SwedenCommand");
        var members = app.Host.Services.GetRequiredService<IMemberService>();
        // The stored user id matches the details set below, so only the status decides where
        // navigation goes.
        Preferences.Set("current_gbwuserid", 7);
        // The local status is written only when the case has one; otherwise it is left unset.
        if (local != BdpLocalUserStatus.UnKnown)
            Preferences.Set("local_user_status", (int)local);
        app.Host.Run(() => members.SetUserDetails(new UserDetails { GbwUserId = 7, Email = "a@example.se", BdpUserStatus = status }));
        app.Host.Run(() => members.NavigateOnUserStatus(fromResume));
        app.Host.WaitIdle();
        // The shell is reported by name; any other page by the app's page name.
        var place = app.Host.Run(() => app.Host.Window.Page is GarriTix.Views.AppShell ? "AppShell" : app.Page);
        // When the onboarding template page is shown, its current step is compared instead. For
        // example, Registered with a confirmed mail lands on CreatedJoinFamily, and Onboarded
        // reached from resume goes back to WelcomeView.
        Assert.Equal(expected, place == "OnboardingTemplateView" ? Step(app).ToString() : place);
        // Only the UnKnown status clears the stored user id, which shows a logout.
        Assert.Equal(status == BdpUserStatus.UnKnown ? 0 : 7, Preferences.Get("current_gbwuserid", 0)); // logged out or not
    }

    [Fact]
    public void TokenAndPasswordAreKeptEncryptedAndReadBack()
    {
        using var app = AppSession.Start();
        var settings = app.Host.Services.GetRequiredService<ISettingsService>();
        settings.AuthAccessToken = "token-123";
        settings.LoginUserPassword = "Secret123";
        var (token, password) = (Preferences.Get("access_token", ""), Preferences.Get("login_user_password", ""));
        // The stored values do not contain the plain text, and the token's stored form contains a
        // semicolon.
        Assert.DoesNotContain("token-123", token);
        Assert.DoesNotContain("Secret123", password);
        Assert.Contains(';', token);
        Assert.Equal(("token-123", "Secret123"), (settings.AuthAccessToken, settings.LoginUserPassword));
        settings.AuthAccessToken = "token-123";
        // Writing the same token again stores a different string, while reading it back still
        // gives the same token.
        Assert.NotEqual(token, Preferences.Get("access_token", ""));
        // An empty token is stored as an empty string and read back empty.
        settings.AuthAccessToken = "";
        Assert.Equal("", Preferences.Get("access_token", "x"));
        Assert.Equal("", settings.AuthAccessToken);
    }

    [Theory]
    [InlineData(CountryEnum.Sweden, "sv-SE")]
    [InlineData(CountryEnum.Denmark, "da-DK")]
    [InlineData(CountryEnum.Norway, "nb-NO")]
    [InlineData(CountryEnum.Finland, "fi-FI")]
    [InlineData(CountryEnum.EnglishGlobal, "en-US")]
    [InlineData(CountryEnum.Undefined, "sv-SE")]
    public void TheCountryIsStoredAndSetsTheLanguage(CountryEnum country, string culture)
    {
        using var app = AppSession.Start();
        var settings = app.Host.Services.GetRequiredService<ISettingsService>();
        // The culture is read inside the same host run that set the country, so it is read on the
        // thread where the setting took effect.
        var (stored, ui) = app.Host.Run(() =>
        {
            settings.UserCountry = country;
            return (settings.UserCountry, CultureInfo.CurrentUICulture.Name);
        });
        // Undefined is stored as Undefined but sets Swedish, the same as Sweden.
        Assert.Equal((country, culture, culture), (stored, ui, BramezoGlobals.LanguageCode));
    }

    /// <summary>
    /// Worked cases: allowed, never asked, six opens and 31 days since asking shows the prompt.
    /// Five opens, four earlier asks, or only 29 days each block it. When not allowed it is
    /// blocked, except when 400 days have passed, which still shows it.
    /// </summary>
    [Theory]
    [InlineData(true, 0, 6, 31, true)]
    [InlineData(true, 0, 5, 31, false)]
    [InlineData(true, 4, 6, 31, false)]
    [InlineData(true, 0, 6, 29, false)]
    [InlineData(false, 0, 6, 31, false)]
    [InlineData(false, 4, 6, 400, true)]
    public void AppRatingIsAskedForOnlyWhenAllConditionsHold(bool allow, int asked, int opened, int daysSinceAsked, bool shown)
    {
        using var app = AppSession.Start();
        var settings = (SettingsService)app.Host.Services.GetRequiredService<ISettingsService>();
        (settings.AllowAskForRating, settings.AskedForRatingCount, settings.AppOpenedCount) = (allow, asked, opened);
        settings.LastTimeAskedForRating = DateTime.Now.AddDays(-daysSinceAsked);
        // Reading DisplayAppRating has effects when it answers true: it raises the ask count and
        // stamps the time, so a second read is false.
        Assert.Equal(shown, settings.DisplayAppRating);
        if (shown)
        {
            // After more than a year the count restarts at one; otherwise it goes up by one.
            Assert.Equal(daysSinceAsked > 365 ? 1 : asked + 1, settings.AskedForRatingCount);
            Assert.True(settings.LastTimeAskedForRating > DateTime.Now.AddMinutes(-1));
            Assert.False(settings.DisplayAppRating); // not again within 30 days
        }
    }

    [Theory]
    [InlineData("none", "CreatedJoinFamily Pregnancy Children InvitePartner AdditionalInfo Notification")]
    [InlineData("join", "CreatedJoinFamily AdditionalInfo Notification")]
    [InlineData("decline", "CreatedJoinFamily Pregnancy Children InvitePartner AdditionalInfo Notification")]
    public void OnboardingStepsFollowTheFamilyChoice(string invite, string steps)
    {
        using var app = AppSession.Start();
        var inviter = AddMember(app, 2, "anna@example.se");
        var m = AddMember(app, 1);
        if (invite != "none")
            app.Store.Invites.Add(new Invite { Id = app.Store.NewId(), From = inviter.Id, Type = 1, To = m.Email });
        LogIn(app, m);
        var seen = new List<OnboardingTemplateTypeEnum>();
        // Walks the wizard until it reaches Notification, sees a step twice, or has seen eight
        // steps, so a stuck wizard cannot loop forever.
        for (var step = Step(app); seen.Count < 8 && !seen.Contains(step); step = Step(app))
        {
            seen.Add(step);
            if (step == OnboardingTemplateTypeEnum.Notification)
                break;
            // Next is pressed on the family step unless the case declines, and every other step is
            // skipped.
            app.Do(step == OnboardingTemplateTypeEnum.CreatedJoinFamily && invite != "decline" ? "do TemplateNextCommand" : "do TemplateSkipCommand");
        }
        Assert.Equal(steps, string.Join(" ", seen));
        // Only joining moves the member into the inviter's family. In every case the invite is
        // used up and the member ends with status 2.
        Assert.Equal(invite == "join", m.FamilyId == inviter.FamilyId);
        Assert.Empty(app.Store.Invites);
        Assert.Equal(2, m.Status);
    }

    [Theory]
    [InlineData(" Eva ", " Berg ", " eva@example.se ", "Secret123", true, true)]
    [InlineData("", "Berg", "eva@example.se", "Secret123", true, false)]
    [InlineData("Eva", "", "eva@example.se", "Secret123", true, false)]
    [InlineData("Eva", "Berg", "eva@example", "Secret123", true, false)]
    [InlineData("Eva", "Berg", "eva@example.se", "123456", true, false)]
    [InlineData("Eva", "Berg", "eva@example.se", "Secret123", false, false)]
    public void CreateAccountNeedsNamesMailPasswordAndTermsButNoPhone(string first, string last, string email, string password, bool terms, bool ok)
    {
        var request = new RegisterRequest();
        // The model writes into the request passed by ref, which is why the request is checked
        // after validation.
        var model = new CreateAccountTemplateModel(ref request) { AgreementChecked = terms };
        (model.FirstName.Value, model.LastName.Value, model.Email.Value, model.Password.Value) = (first, last, email, password);
        Assert.Equal(ok, model.ValidateInput());
        // Trimmed names, mail and the terms flag reach the request even when validation fails. For
        // example, " Eva " becomes "Eva". No phone is ever set, and the first case is still valid.
        Assert.Equal((first.Trim(), last.Trim(), email.Trim(), terms), (request.Firstname, request.Lastname, request.Email, request.AgreeToTerms));
    }
}
