/*
 * Drives the app through text commands to check the More tab and the pages reached from it:
 * profile photo, contact details, notifications, privacy, password, account deletion, link
 * sharing, outside services and the chat. Each fact starts from MoreTab. MoreTab seeds a member
 * with a family and an unborn child into the backend store, signs in and lands on the More tab.
 * Assertions read the current page's view model, the lines the host records for platform actions,
 * or the store itself, so a passing test shows the change reached the backend. The last theory
 * checks the password rules on a bare view model with no session.
 */
using ClubApi;
using GarriTix.Tests.App;
using GarriTix.ViewModels.Settings;
using SkiaSharp;
using Xunit;

namespace GarriTix.Tests.Jobs;

// The More tab, the profile and the account (jobs J48-J53, J60-J62).
[Collection("App")]
public class SettingsTests
{
    // Anna (with a pregnancy) logs in once the backend holds what `arrange` sets up, then taps the More tab.
    internal static AppSession MoreTab(Action<Store, Member> arrange = null, string email = "anna.svensson@example.se")
    {
        // Every test disposes the session it gets, so each call here gives that test its own app
        // and store.
        var app = AppSession.Start();
        var st = app.Store;
        // The password here must match the one typed by the sign-in commands below and the current
        // password J53 enters.
        var anna = new Member { Id = st.NewId(), ProfileId = st.NewId(), Email = email, Password = "Secret123", First = "Anna", Last = "Svensson", Status = 2 };
        st.Members[anna.Id] = anna;
        // A birth date 100 days ahead makes this an ongoing pregnancy in the family that NewFamily
        // links to the member.
        st.NewFamily(anna).Kids.Add(new Kid { ChildId = 1000, ProfileId = st.NewId(), BirthDate = DateTime.Today.AddDays(100) });
        // arrange runs after the member and family exist but before sign-in, so anything it adds
        // is already in the backend when the app first loads.
        arrange?.Invoke(st, anna);
        // The steps run in order: pick the country, open login, fill both fields, submit. The
        // email typed is the same one the member was seeded with.
        foreach (var command in new[] { "do SwedenCommand", "do LoginCommand", "set Email.Value " + email, "set Password.Value Secret123", "do SignInCommand" })
            app.Do(command);
        app.Tab("HamburgerMenu");
        return app;
    }

    /// <summary>
    /// Reads the member from the store, not through the app, so assertions see what the backend
    /// saved. It takes the first member with this first name.
    /// </summary>
    internal static Member Anna(AppSession app) => app.Store.Members.Values.First(m => m.First == "Anna");
    /// <summary>
    /// Passes when any recorded host line starts with the prefix. On failure the message lists
    /// every recorded line, to show what happened instead.
    /// </summary>
    internal static void Saw(AppSession app, string start) => Assert.True(app.Host.Lines.Any(l => l.StartsWith(start)), string.Join("\n", app.Host.Lines));

    [Fact]
    public void J48_MoreMenuShowsTheMemberAndOpensTheProfile()
    {
        using var app = MoreTab();
        Assert.Equal("Anna Svensson", app.Vm<HamburgerMenuViewModel>().FullName);
        // Feeds a generated 1200x900 JPEG to the picker, then takes the photo, chooses the
        // new-picture option and saves.
        app.Do("pick " + PhotoBookTests.Picture("me.jpg", PhotoBookTests.Jpeg(1200, 900)));
        app.Do("do TakePhotoCommand");
        app.Do("answer Take New Picture");
        app.Do("do SaveCommand");
        // The last path segment of the member's image URL is the media key in the store. Equal
        // width and height show the saved photo was cropped square from the 4:3 input.
        using (var saved = SKBitmap.Decode(app.Store.Media[Anna(app).Image.Split('/')[^1]]))
            Assert.Equal(saved.Width, saved.Height);
        app.Do("do YourProfileTapCommand");
        Assert.Equal("YourProfileView", app.Page);
    }

    [Fact]
    public void J49_ProfileOffersTheUpdateSendsFeedbackAndLogsOut()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        var vm = app.Vm<YourProfileViewModel>();
        // The membership number is the member id padded with zeros to eight digits; for example,
        // id 42 shows as 00000042.
        Assert.Equal(("Anna Svensson", $"Membership Number: {Anna(app).Id:D8}", true), (vm.UserName, vm.MembershipNumber, vm.UpdateVisible));
        app.Do("do UpdateCommand");
        Saw(app, "OPEN https://play.google.com/store/apps");
        app.Do("do SendDebugDataCommand");
        Saw(app, "EMAIL feedback@mail.example: The GarriTix App:");
        app.Do("do LogoutCommand");
        Assert.Equal("WelcomeView", app.Page);
        // An empty device list in the store after logout shows that logging out cleared the device
        // the sign-in left there.
        Assert.Empty(app.Store.Devices);
    }

    [Fact]
    public async Task J50_ContactDetailsSaveAndANewEmailIsConfirmedByMail()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        app.Do("do ContactDetailsCommand");
        // An address without its domain must fail validation, keep the page open and give exactly
        // one error.
        app.Do("set Email.Value anna@");
        app.Do("do UpdateContactDetailsCommand");
        Assert.Equal(("ContactDetailsView", "Please Enter A Valid Email"), (app.Page, app.Vm<ContactDetailsViewModel>().Errors.Single()));

        app.Do("set Email.Value anna.new@example.se");
        app.Do("set City.Value Lund");
        app.Do("do UpdateContactDetailsCommand");
        // The new address is not saved at once. The app alerts that a confirmation link was sent
        // to it.
        Saw(app, "ALERT Confirm your e-mail: We have sent a link to anna.new@example.se.");
        app.Do("answer Ok");
        // The city is saved as soon as the alert is closed, before any link is followed.
        Assert.Equal(("YourProfileView", "Lund"), (app.Page, Anna(app).City));
        // The confirmation link is the last space-separated word of the mail the store recorded
        // for the new address.
        var link = app.Store.Mails.Single(m => m.StartsWith("MAIL to anna.new@example.se")).Split(' ').Last();
        // Fetching the link over HTTP completes the confirmation, and only then does the member's
        // email change.
        await new HttpClient().GetStringAsync(link);
        Assert.Equal("anna.new@example.se", Anna(app).Email);
    }

    [Fact]
    public void J51_NotificationSettingsAreSaved()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        app.Do("do NoticeSettingsCommand");
        // Checks that the page loaded the settings and titled the like entry before anything is
        // changed.
        Assert.Equal("Likes", app.Vm<NotificationSettingsViewModel>().NotificationSettings.LikeNotificationType.Title);
        app.Do("set NotificationSettings.LikeNotificationType.Enabled false");
        app.Do("do SaveCommand");
        Assert.Equal("YourProfileView", app.Page);
        // The backend stores the settings under camelCase keys; the like entry's enabled flag must
        // read false after saving.
        Assert.False((bool)Anna(app).NotificationSettings["likeNotificationType"]!["enabled"]!);
    }

    [Fact]
    public void J52_PrivacyIsSavedForTheFamily()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        app.Do("do SecrecyCommand");
        // Selects the first read privacy and clears the second; with this choice the test expects
        // the family's ReadPrivacy to become 1.
        app.Do("set AvailableReadPrivaciesList[0].IsSelected true");
        app.Do("set AvailableReadPrivaciesList[1].IsSelected false");
        app.Do("set AllowCommentsAndLikes false");
        app.Do("do SaveCommand");
        // Privacy is stored on the family, not on the member, so the assertion reads it through
        // Fam.
        var family = app.Store.Fam(Anna(app));
        Assert.Equal(("YourProfileView", 1, false), (app.Page, family.ReadPrivacy, family.AllowComments));
    }

    [Fact]
    public void J53_PasswordChangesOnlyWithTheRightCurrentPassword()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        app.Do("do ManageAccountCommand");
        app.Do("do ChangePasswordCommand");
        // The wrong current password is sent together with a valid, matching new pair, so the
        // current password is the only reason to refuse.
        foreach (var command in new[] { "set CurrentPassword.Value Wrong1234", "set Password.Value NewPass123", "set PasswordRepeat.Value NewPass123", "do ChangePasswordCommand" })
            app.Do(command);
        Saw(app, "ALERT : The current password is wrong.");
        app.Do("answer Ok");
        // Only the current password is corrected; the new pair typed earlier stays in the fields
        // and is sent again.
        app.Do("set CurrentPassword.Value Secret123");
        app.Do("do ChangePasswordCommand");
        Assert.Equal(("ManageAccountView", "NewPass123"), (app.Page, Anna(app).Password));
    }

    [Fact]
    public void J53_DeleteAccountNeedsTheCheckboxAndAConfirm()
    {
        using var app = MoreTab();
        app.Do("do YourProfileTapCommand");
        app.Do("do ManageAccountCommand");
        app.Do("do DeleteProfileCommand");
        // Without the agreement checkbox the request does nothing, not even open a dialog.
        app.Do("do SendRequestCommand");
        Assert.Null(app.Host.OpenDialog);
        app.Do("set AgreementChecked true");
        app.Do("do SendRequestCommand");
        // Confirming the dialog deletes the account: the store ends up with no members and the app
        // returns to the welcome page.
        app.Do("answer Ok");
        Assert.Equal("WelcomeView", app.Page);
        Assert.Empty(app.Store.Members);
    }

    [Fact]
    public void J60_AppLinkIsSharedFourWays()
    {
        using var app = MoreTab();
        // Opens the share options; each of the four commands below must then record a host line of
        // its own kind.
        app.Do("do ShareAppLinkCommand");
        foreach (var command in new[] { "ShareLinkByEmailCommand", "ShareLinkByTextCommand", "CopyLinkCommand", "ShareLinkOthersCommand" })
            app.Do("do " + command);
        // Every channel must carry the same app link, checked by how its path ends.
        foreach (var kind in new[] { "EMAIL", "SMS", "CLIPBOARD", "SHARE" })
            Assert.Contains(app.Host.Lines, l => l.StartsWith(kind) && l.EndsWith("/site/du-just-nu/smarta-appar/"));
    }

    [Fact]
    public async Task J61_ForumOpensSignedInAndOtherServicesOpenTheSite()
    {
        using var app = MoreTab();
        // The four services open in this order, so the opened URLs are indexed 0 forum, 1
        // products, 2 the school page, 3 support.
        foreach (var command in new[] { "ForumViewTapCommand", "ProductsTapCommand", "PoopSchoolCommand", "ContactUsCommand" })
            app.Do("do " + command);
        // Drops the five-character "OPEN " prefix, leaving the URL.
        var opened = app.Host.Lines.Where(l => l.StartsWith("OPEN ")).Select(l => l[5..]).ToList();
        Assert.Contains("/site/blojor-byxblojor-och-babyvard/?utm_source", opened[1]);
        Assert.Contains("/site/bajsskolan/?utm_source", opened[2]);
        Assert.Equal("https://support-se.babyclub.example/hc/sv", opened[3]);
        // The forum URL is fetched, and its page must report the member as signed in, so the app
        // hands a sign-in over with the link.
        Assert.Contains("Signed in to the forum page as anna.svensson@example.se", await new HttpClient().GetStringAsync(opened[0]));
    }

    [Fact]
    public void J62_DemoMemberChatLogsTheQuestion()
    {
        // With the default address the More tab has no chat entry, and tapping it reports that it
        // is not on screen.
        using (var other = MoreTab())
            Assert.Contains("not on screen", other.Do("tap AI Chat"));
        // With the demo address used here, the chat entry is on screen.
        using var app = MoreTab(email: "demo.tester01@mail.example");
        app.Do("tap AI Chat");
        app.Do("set Question When does the baby sleep?");
        app.Do("do ChatCommand");
        var vm = app.Vm<OpenAiViewModel>();
        // After sending, the log holds just the question and the input box is empty again.
        Assert.Equal(("When does the baby sleep?", ""), (vm.MessagesLog.Single().Message, vm.Question));
    }

    // Rules the account pages check before anything is sent.

    [Theory]
    [InlineData("Secret123", "NewPass123", "NewPass123", true)]
    [InlineData("Secret123", "NewPass123", "NewPass124", false)]
    [InlineData("", "NewPass123", "NewPass123", false)]
    public void NewPasswordMustBeValidAndRepeated(string current, string password, string repeat, bool valid)
    {
        // ValidateInput works on the fields alone, so null for every constructor argument is
        // enough here.
        var vm = new ChangePasswordViewModel(null, null, null, null, null, null, null);
        (vm.CurrentPassword.Value, vm.Password.Value, vm.PasswordRepeat.Value) = (current, password, repeat);
        Assert.Equal(valid, vm.ValidateInput());
        // A valid input must also leave no errors, and an invalid one at least one.
        Assert.Equal(valid, vm.Errors.Count == 0);
    }
}
