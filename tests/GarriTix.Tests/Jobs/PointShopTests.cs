// Point shop tab jobs (points, codes, scanning, intro, history, convert/transfer, web shop) and the app rating they lead to.
using ClubApi;
using EvriLia.Shared.Helpers;
using GarriTix.Controls;
using GarriTix.Models.Local;
using GarriTix.Tests.App;
using GarriTix.ViewModels.AppRating;
using GarriTix.ViewModels.PointShop;
using GarriTix.Views.PointShop;
using Microsoft.Maui.Storage;
using Xunit;

namespace GarriTix.Tests.Jobs;

/// <summary>
/// Shares the App collection with the photo book tests, so xUnit runs none of them in parallel with
/// each other.
/// </summary>
[Collection("App")]
public class PointShopTests
{
    // On the Scanner tab with the intro closed; the member's balance is set in the backend first.
    static AppSession OnScannerTab(int points = 0, int codes = 0, int stamps = 0, AppSession app = null)
    {
        // A given session is reused, so that preferences or a partner set up beforehand stay in
        // place.
        app ??= AppSession.StartLoggedIn();
        // The member is found by email, which works both for StartLoggedIn sessions and for
        // sessions built by WithPartner.
        var me = app.Store.Members.Values.First(m => m.Email == "anna.svensson@example.se");
        (me.Points, me.Codes, me.Stamps) = (points, codes, stamps);
        app.Tab("Scanner");
        // The intro shows only on the first visit, as J36 checks, so it is closed only when shown.
        if (app.Page == nameof(ScannerIntroView))
            app.Do("do CloseIntroCommand");
        return app;
    }

    // Anna with her partner Erik in the family, logged in (the app reads the partner at login).
    static AppSession WithPartner(out Member partner)
    {
        // Start does not log in, so the family can be built before the login that reads it.
        var app = AppSession.Start();
        var me = new Member { Id = app.Store.NewId(), ProfileId = app.Store.NewId(), Email = "anna.svensson@example.se", Password = "Secret123", First = "Anna", Last = "Svensson", Status = 2 };
        app.Store.Members[me.Id] = me;
        // NewFamily is called before the partner is built, because the partner copies the FamilyId
        // from this member.
        app.Store.NewFamily(me).Kids.Add(new Kid { ChildId = 1000, ProfileId = app.Store.NewId(), BirthDate = DateTime.Today.AddDays(100) });
        partner = new Member { Id = app.Store.NewId(), ProfileId = app.Store.NewId(), Email = "erik.svensson@example.se", Password = "Secret123", First = "Erik", Last = "Svensson", Status = 2, FamilyId = me.FamilyId };
        app.Store.Members[partner.Id] = partner;
        // The login steps run in the order the login screens need them.
        foreach (var c in new[] { "do SwedenCommand", "do LoginCommand", "set Email.Value " + me.Email, "set Password.Value " + me.Password, "do SignInCommand" })
            app.Do(c);
        return app;
    }

    // The camera page that ScanNative opens, pushed directly.
    static void OpenCamera(AppSession app)
    {
        // The modal page is resolved from the app's services and pushed on the UI thread.
        app.Host.Run(() => Shell.Current.Navigation.PushModalAsync(ServiceHelper.GetService<BarcodeView>()));
        app.Host.WaitIdle();
    }

    /// <summary>
    /// The cast fails unless the current page is bound to a ScannerViewModel.
    /// </summary>
    static ScannerViewModel Scanner(AppSession app) => (ScannerViewModel)app.Host.CurrentPage.BindingContext;
    /// <summary>
    /// Returns the latest output line of that kind, or null when there is none.
    /// </summary>
    static string Last(AppSession app, string kind) => app.Host.Lines.LastOrDefault(l => l.StartsWith(kind));

    [Fact]
    public void J34_ScannerTabShowsPointsCodesLevelAndStampCard()
    {
        // 1320 points makes a silver member, who has a stamp card, unlike the 320-point bronze
        // member below.
        using var app = OnScannerTab(points: 1320, codes: 2, stamps: 3);
        var items = Scanner(app).CarouselItems;
        Assert.Equal("2", items.Single(i => i.Carouseltem == ScannerCarouselItemType.CampaignCodes).CampaignCodesText);
        var points = items.Single(i => i.Carouseltem == ScannerCarouselItemType.Points);
        Assert.Equal("1320", points.PointsText);
        Assert.Equal("silver", points.MemberShipLevel.Level);
        // The level view is built the way the carousel builds it, so its link command can run
        // here.
        app.Host.Run(() => new MebershipLevelsView { MembershipLevel = points.MemberShipLevel }.LinkTapCommand.Execute(null)); // the item's level view, as the carousel makes it
        app.Host.WaitIdle();
        Assert.Equal($"OPEN {app.Backend.Urls.First()}/site/levels", Last(app, "OPEN"));
        var stamps = items.Single(i => i.Carouseltem == ScannerCarouselItemType.StampCard).StampItems;
        // Three stamps fill the first three of the ten places.
        Assert.Equal([true, true, true, false, false, false, false, false, false, false], stamps.Select(s => s.IsSelected));
        Assert.Equal("3 of 10 stamps", Scanner(app).StampsSubtitle);
    }

    [Fact]
    public void J35_TypedAndScannedCodesAreRegistered()
    {
        using var app = OnScannerTab();
        // The code is typed in lower case and still validated and registered.
        app.Do("set BrivanoCode.Value gt1000abcd");
        app.Do("do ValidateInputCommand");
        app.Do("do RegisterBrivanoCodeCommand");
        Assert.Equal("TOAST Your balance has been updated with 100 points", Last(app, "TOAST"));
        app.Do("do StartScanCommand");
        app.Do("scan GT2000EFGH");
        Assert.Equal("GT2000EFGH", Scanner(app).BrivanoCode.Value);
        app.Do("do RegisterBrivanoCodeCommand");
        // The two codes give 100 + 250 = 350 points from a balance of 0.
        Assert.Equal(350, app.Member.Points);
    }

    [Fact]
    public void J36_IntroShowsOnFirstVisitAndFromTheCameraInfo()
    {
        using var app = AppSession.StartLoggedIn();
        app.Tab("Scanner");
        Assert.Equal(nameof(ScannerIntroView), app.Page);
        app.Do("do CloseIntroCommand");
        // Switching away and back must not bring the closed intro back.
        app.Tab("Story");
        app.Tab("Scanner");
        Assert.Equal(nameof(ScannerView), app.Page);
        OpenCamera(app);
        // The camera's info button reopens the intro even after it was closed.
        app.Do("do InfoCommand");
        Assert.Equal(nameof(ScannerIntroView), app.Page);
    }

    [Fact]
    public void J37_PointHistoryListsTheRegisteredCode()
    {
        using var app = OnScannerTab();
        app.Do("set BrivanoCode.Value GT1000ABCD");
        app.Do("do ValidateInputCommand");
        app.Do("do RegisterBrivanoCodeCommand");
        app.Do("do ShowPointHistoryCommand");
        var history = (ScannerHistoryViewModel)app.Host.CurrentPage.BindingContext;
        Assert.Equal("Diapers size 3", history.History.Single().Title);
        Assert.Equal("100", history.BrivanoPointsDisplay);
    }

    [Fact]
    public void J38_CodesBecomePointsAndPointsGoToThePartner()
    {
        // With a partner and 300 points, the transfer button is shown.
        using var app = OnScannerTab(points: 300, codes: 2, app: WithPartner(out var partner));
        Assert.True(Scanner(app).ShowTransferPointsButton);
        app.Do("do ShowConvertCampaignCodesCommand");
        app.Do("do IncreaseCampaignCommand");
        // Converting one code raises the balance from 300 to 350, so one code gives 50 points.
        app.Do("do ConvertCommand");
        app.Do("back");
        Assert.Equal("350", Scanner(app).CarouselItems.Single(i => i.Carouseltem == ScannerCarouselItemType.Points).PointsText);
        app.Do("do ShowTransferPointsAndCampaignCodesCommand");
        app.Do("do IncreasePointsCommand");
        // Two steps of 50 make 100 points to transfer; 350 - 100 = 250 remain, with one code left.
        app.Do("do IncreasePointsCommand");
        app.Do("do ConvertCommand");
        Assert.Equal("TOAST The Transfer Has Now Been Made And Your Balance Has Been Updated", Last(app, "TOAST"));
        var me = app.Store.Members.Values.First(m => m.First == "Anna");
        Assert.Equal((250, 1), (me.Points, me.Codes));
        Assert.Equal(100, partner.Points);
    }

    [Fact]
    public async Task J39_PointShopOpensSignedInInTheBrowser()
    {
        using var app = OnScannerTab();
        app.Do("do ShowPointShopViewCommand");
        var token = app.Store.Tokens.Single().Key;
        // The slice drops the "OPEN " prefix and keeps the address.
        var url = Last(app, "OPEN")[5..];
        // The address carries the token that the backend stored for this sign-in.
        Assert.StartsWith($"{app.Backend.Urls.First()}/sso/pointshop?t={token}", url);
        using var web = new HttpClient();
        // The backend answers the address itself, which shows that the token signs the member in.
        Assert.Contains("Signed in to the pointshop page as anna.svensson@example.se", await web.GetStringAsync(url));
    }

    [Fact]
    public void J63_ThumbsDownAfterARegistrationOpensAFeedbackMail()
    {
        using var app = AppSession.StartLoggedIn();
        // An opened count of 6 makes the rating due after the next registration.
        app.Host.Run(() => Preferences.Set("app_opened_count", 6));
        OnScannerTab(app: app);
        app.Do("set BrivanoCode.Value GT1000ABCD");
        app.Do("do ValidateInputCommand");
        app.Do("do RegisterBrivanoCodeCommand");
        Assert.Equal("AppRatingPopup", app.Page);
        app.Do("do ThumbsDownCommand");
        app.Do("do LeaveRemarkCommand");
        Assert.Contains("Current User anna.svensson@example.se", Last(app, "EMAIL"));
        Assert.Equal(nameof(ScannerView), app.Page);
        // Leaving feedback turns off later rating prompts.
        Assert.False(app.Host.Run(() => Preferences.Get("allow_ask_for_rating", true)));
    }

    // ---- rules

    [Fact]
    public void UnknownCodeIsNotRegistered()
    {
        using var app = OnScannerTab(points: 40);
        app.Do("set BrivanoCode.Value NOPE1234");
        app.Do("do ValidateInputCommand");
        app.Do("do RegisterBrivanoCodeCommand");
        Assert.Equal("ALERT Code Not Registered: The code is not valid. [Ok]", app.Host.OpenDialog);
        // The balance stays at 40 after the rejected code.
        Assert.Equal(40, app.Member.Points);
    }

    [Theory]
    [InlineData("1234567890123", "Ean13")]
    [InlineData("12345678", "DataMatrix")]
    public void WrongKindOfCodeIsRejectedAndTheNextScanStillWorks(string value, string format)
    {
        using var app = OnScannerTab();
        OpenCamera(app);
        // The scan is given an explicit barcode format, and both formats in the data are refused.
        app.Do($"scan {value} {format}");
        Assert.Equal("ALERT Error: Incorrect Scan [Ok]", app.Host.OpenDialog);
        app.Do("answer Ok");
        OpenCamera(app);
        // The second scan must go through with no dialog and fill in the code.
        app.Do("scan GT2000EFGH");
        Assert.Null(app.Host.OpenDialog);
        Assert.Equal("GT2000EFGH", Scanner(app).BrivanoCode.Value);
    }

    [Fact]
    public void BronzeMemberHasNoStampCard()
    {
        using var app = OnScannerTab(points: 320, stamps: 3);
        Assert.DoesNotContain(Scanner(app).CarouselItems, i => i.Carouseltem == ScannerCarouselItemType.StampCard);
        // Without a stamp card, the subtitle is empty.
        Assert.Equal("", Scanner(app).StampsSubtitle);
    }

    [Fact]
    public void AmountsStopAtWhatTheMemberHas()
    {
        using var app = OnScannerTab(points: 120, codes: 2, app: WithPartner(out _));
        app.Do("do ShowTransferPointsAndCampaignCodesCommand");
        for (var i = 0; i < 3; i++)
        {
            app.Do("do IncreasePointsCommand");
            app.Do("do IncreaseCampaignCommand");
        }
        var vm = (ConvertCampaignToPointsViewModel)app.Host.CurrentPage.BindingContext;
        // The points stop at 100 because the next step of 50 would need 150 of the 120, and the
        // codes stop at the 2 the member has.
        Assert.Equal((100, 2), (vm.AmountPoints, vm.AmountCampaign));
    }

    [Theory]
    [InlineData(3, false, null)] // opened too few times: nothing
    [InlineData(6, false, "AppRatingPopup")]
    [InlineData(6, true, "STOREREVIEW request")] // liked it before: the store's own review sheet
    public void RegistrationAsksForARatingOnlyWhenDue(int opened, bool likes, string asked)
    {
        using var app = AppSession.StartLoggedIn();
        app.Host.Run(() => { Preferences.Set("app_opened_count", opened); Preferences.Set("likes_the_app", likes); });
        OnScannerTab(app: app);
        app.Do("set BrivanoCode.Value GT1000ABCD");
        app.Do("do ValidateInputCommand");
        app.Do("do RegisterBrivanoCodeCommand");
        // Yields the popup page name, the last store review line, or null when neither happened.
        var shown = app.Page == "AppRatingPopup" ? app.Page : Last(app, "STOREREVIEW");
        Assert.Equal(asked, shown);
    }

    [Fact]
    public void ThumbsUpOnAndroidOpensTheStorePage()
    {
        using var app = AppSession.StartLoggedIn();
        // The popup is pushed directly, without a registration first.
        app.Host.Run(() => Shell.Current.Navigation.PushModalAsync(ServiceHelper.GetService<GarriTix.Views.AppRating.AppRatingPopup>()));
        app.Host.WaitIdle();
        app.Do("do ThumbsUpCommand");
        Assert.IsType<AppRatingThumbsUpPopupViewModel>(app.Host.CurrentPage.BindingContext);
        app.Do("do ReviewCommand");
        Assert.StartsWith("STOREREVIEW open", Last(app, "STOREREVIEW"));
        // Going to the store review also turns off later rating prompts.
        Assert.False(app.Host.Run(() => Preferences.Get("allow_ask_for_rating", true)));
    }
}
