/*
 * Runs the logged-in app through the My family pages with scripted commands ("do", "set",
 * "answer", "pick", "back"), then checks both the page view models and the in-memory backend
 * Store. Each fact opens its own session through MoreTab. Some facts first seed the store through
 * a callback that receives the store and the member. Other adds extra members to that store,
 * either in a family of their own or in an existing one. The two theories at the end build the
 * view models directly, passing null for every service, so that input rules are checked without
 * the backend.
 */
using ClubApi;
using GarriTix.Services.ApiService.Models;
using GarriTix.Tests.App;
using GarriTix.ViewModels.Settings;
using Xunit;
using static GarriTix.Tests.Jobs.SettingsTests;

namespace GarriTix.Tests.Jobs;

// My family: children, the pregnancy, the partner (jobs J54-J59).
[Collection("App")]
public class FamilyTests
{
    static Member Other(Store st, string first, int familyId = 0)
    {
        var m = new Member { Id = st.NewId(), ProfileId = st.NewId(), Email = first.ToLower() + "@example.se", Password = "Secret123", First = first, Last = "Ek", Status = 2, FamilyId = familyId };
        st.Members[m.Id] = m;
        if (familyId == 0)
            st.NewFamily(m);
        return m;
    }

    static void Tab(AppSession app, string route)
    {
        app.Tab(route);
    }

    /// <summary>
    /// Reads the family from the backend store rather than from the app, so the asserts see what
    /// was actually saved; the pregnancy is the kid whose ChildId is 1000.
    /// </summary>
    static List<Kid> Kids(AppSession app) => app.Store.Fam(Anna(app)).Kids;

    [Fact]
    public void J54_FamilyShowsThePregnancyAndAcceptsAnInvite()
    {
        Member carl = null;
        // The invite is addressed to the member's email, so Invite.For matches it and Details
        // lists it with inviteType 3. Carl is kept so his family id can be compared after
        // accepting.
        using var app = MoreTab((st, anna) => st.Invites.Add(new Invite { Id = st.NewId(), From = (carl = Other(st, "Carl")).Id, Type = 1, To = anna.Email }));
        Tab(app, "Story");
        app.Do("do ShowNotificationsCommand");
        app.Do("back");
        Tab(app, "HamburgerMenu");
        app.Do("do MyFamilyViewTapCommand");
        var vm = app.Vm<MyFamilyViewModel>();
        // The seeded family is expected to hold only a pregnancy, so PregnancyExist is true and
        // ChildrenExist is false, and the pending invite sets HasInvite.
        Assert.Equal(("The Svensson family", true, false, true), (vm.FamilyName, vm.PregnancyExist, vm.ChildrenExist, vm.HasInvite));
        Assert.Equal("Carl Ek invites you to The Ek family.", vm.PartnerLine2);
        app.Do("do AcceptInviteCommand");
        // Accepting moves the member into the family that NewFamily made for Carl, so both family
        // ids must match.
        Assert.Equal(carl.FamilyId, Anna(app).FamilyId);
    }

    [Fact]
    public void J54_FamilyBackgroundIsSetAndRemoved()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        // A 1600x1200 JPEG is made ready before the Choose From Library answer asks for a picture.
        app.Do("pick " + PhotoBookTests.Picture("us.jpg", PhotoBookTests.Jpeg(1600, 1200)));
        app.Do("do TakePhotoCommand");
        app.Do("answer Choose From Library");
        app.Do("do SaveCommand");
        // The image address ends in media/<name> followed by a query. For
        // ".../media/m123.jpg?v=1", splitting on '/' and '?' and taking the second-to-last piece
        // gives m123.jpg. Without a query, the same index would give "media".
        Assert.True(app.Store.Media.ContainsKey(app.Store.Fam(Anna(app)).Image.Split('/', '?')[^2]));
        app.Do("back");
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do TakePhotoCommand");
        app.Do("answer Remove Image");
        app.Do("answer Yes");
        Saw(app, "ALERT : Successfully Deleted Family Bg");
        Assert.Equal("", app.Store.Fam(Anna(app)).Image);
    }

    [Fact]
    public void J55_ChildIsAddedEditedAndRemoved()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do AddChildCommand");
        app.Do("set Name Olle");
        app.Do("set ChildDate " + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
        app.Do("do AddChildCommand");
        // A birth date two days ahead is refused with this alert, and the page stays on the form
        // until Ok is answered.
        Saw(app, "ALERT Date Error: Please Change Date Of Birth");
        app.Do("answer Ok");
        app.Do("set ChildDate 2024-03-01");
        app.Do("pick " + PhotoBookTests.Picture("olle.jpg", PhotoBookTests.Jpeg(800, 600)));
        app.Do("do TakePhotoCommand");
        app.Do("answer Choose From Library");
        app.Do("do SaveCommand");
        // Submits again now that the date is in the past; the expected page afterwards is
        // MyFamilyView, with Olle as its only child.
        app.Do("do AddChildCommand");
        Assert.Equal(("MyFamilyView", "Olle"), (app.Page, app.Vm<MyFamilyViewModel>().Children.Single().ChildName));

        app.Do("do EditChildCommand Children[0]");
        app.Do("set Name Olof");
        app.Do("do AddChildCommand");
        // ChildId != 1000 skips the pregnancy, which stays in the family beside the child.
        Assert.Equal("Olof", Kids(app).Single(k => k.ChildId != 1000).Name);
        // Here the child's address is expected to have no query, so the last '/' piece is the
        // stored file name.
        Assert.True(app.Store.Media.ContainsKey(Kids(app).Single(k => k.ChildId != 1000).Image.Split('/')[^1]));

        app.Do("do EditChildCommand Children[0]");
        app.Do("do RemoveProfileCommand");
        app.Do("set AgreementChecked true");
        app.Do("do SendRequestCommand");
        app.Do("answer Ok");
        Assert.Equal(("MyFamilyView", false), (app.Page, app.Vm<MyFamilyViewModel>().ChildrenExist));
        // After the child is removed, only the pregnancy is left.
        Assert.Single(Kids(app));
    }

    [Fact]
    public void J56_DueDateIsChangedOnlyWithinTheWindow()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do EditPregnancyCommand");
        app.Do("set ChildDate " + DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"));
        app.Do("do AddPregnancyCommand");
        // A date a year ahead fails the window check, so the page stays on PregnancyView and
        // FirstError holds the message.
        Assert.Equal(("PregnancyView", "The Date Must Be Between One Month Earlier And Ten Months From The Date Of Today"), (app.Page, app.Vm<PregnancyViewModel>().FirstError));
        // 150 days ahead is inside the window, so saving returns to the family page and the
        // family's only kid, the pregnancy, takes this date.
        var due = DateTime.Today.AddDays(150);
        app.Do("set ChildDate " + due.ToString("yyyy-MM-dd"));
        app.Do("do AddPregnancyCommand");
        Assert.Equal(("MyFamilyView", due), (app.Page, Kids(app).Single().BirthDate));
    }

    [Fact]
    public void J56_ChildIsBornFromThePregnancy()
    {
        // The seeded due date is set to 20 days ahead before the app starts, and the edit page is
        // then expected to offer marking the child as born.
        using var app = MoreTab((st, anna) => st.Fam(anna).Kids[0].BirthDate = DateTime.Today.AddDays(20));
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do EditPregnancyCommand");
        Assert.True(app.Vm<PregnancyViewModel>().ShowConvertPregnancy);
        app.Do("do MyChildIsBornCommand");
        app.Do("set Name Lisa");
        app.Do("set ChildDate " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
        app.Do("do AddChildCommand");
        var vm = app.Vm<MyFamilyViewModel>();
        Assert.Equal(("Lisa", false), (vm.Children.Single().ChildName, vm.PregnancyExist));
        // The born child takes the place of the pregnancy: the single kid left has a real ChildId,
        // not 1000.
        Assert.NotEqual(1000, Kids(app).Single().ChildId);
    }

    [Fact]
    public void J56_PregnancyIsRemovedAndAddedAgain()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do EditPregnancyCommand");
        app.Do("do RemovePregnancyCommand");
        // Removal goes through only with the agreement box set and SendRequest; Ok then dismisses
        // the confirmation.
        app.Do("set AgreementChecked true");
        app.Do("do SendRequestCommand");
        app.Do("answer Ok");
        Assert.Equal(("MyFamilyView", false), (app.Page, app.Vm<MyFamilyViewModel>().PregnancyExist));
        Assert.Empty(Kids(app));

        app.Do("do AddPregnancyCommand");
        app.Do("set ChildDate " + DateTime.Today.AddDays(200).ToString("yyyy-MM-dd"));
        app.Do("do SelectSkinToneCommand");
        // Options[1] is expected to be Light, as the final assert checks.
        app.Do("do SelectSkinToneCommand Options[1]");
        app.Do("do UpdatePregnancyCommand");
        app.Do("do AddPregnancyCommand");
        Assert.True(app.Vm<MyFamilyViewModel>().PregnancyExist);
        // The re-added pregnancy gets ChildId 1000 again, and the tone is stored as the enum's int
        // value.
        Assert.Equal((1000, (int)SkinTone.Light), (Kids(app).Single().ChildId, Kids(app).Single().SkinTone));
    }

    [Fact]
    public void J57_SkinToneIsChosenForThePregnancy()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do EditPregnancyCommand");
        app.Do("do SelectSkinToneCommand");
        app.Do("do SelectSkinToneCommand Options[2]");
        app.Do("do UpdatePregnancyCommand");
        var vm = app.Vm<PregnancyViewModel>();
        Assert.Equal((SkinTone.Dark, "Dark Skin Tone"), (vm.SelectedSkinTone, vm.SelectSkinToneTitle));
        app.Do("do AddPregnancyCommand");
        // Reopening the edit page must load Dark again, which shows that the tone reached the
        // store and not only the page.
        app.Do("do EditPregnancyCommand");
        Assert.Equal(SkinTone.Dark, app.Vm<PregnancyViewModel>().SelectedSkinTone);
    }

    [Fact]
    public async Task J58_PartnerIsInvitedByMailOrSms()
    {
        using var app = MoreTab();
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do InvitePartnerCommand");
        app.Do("set Email.Value bert@");
        // "bert@" fails the email check, so the page stays on AddPartnerView and no invite is
        // stored.
        app.Do("do InvitePartnerCommand");
        Assert.Equal("AddPartnerView", app.Page);
        Assert.Empty(app.Store.Invites);

        app.Do("set Email.Value bert@example.se");
        app.Do("do InvitePartnerCommand");
        Assert.Equal(("Partner Request Sent", "bert@example.se"), (app.Vm<MyFamilyViewModel>().PartnerLine1, app.Vm<MyFamilyViewModel>().PartnerLine2));
        // The link is taken as the last space-separated word of the mail line logged by
        // Store.Mail; fetching it is expected to return the invitation text.
        var link = app.Store.Mails.Single(m => m.StartsWith("MAIL to bert@example.se")).Split(' ').Last();
        Assert.Contains("Anna Svensson invites you to The Svensson family", await new HttpClient().GetStringAsync(link));

        app.Do("do PartnerMenuCommand");
        app.Do("answer Remove Invite");
        Assert.True(app.Vm<MyFamilyViewModel>().AddPartnerDetailsAvailable);
        app.Do("do InvitePartnerCommand");
        app.Do("set InviteMail false");
        app.Do("set InviteSMS true");
        app.Do("set CellPhone.Value 0701234567");
        app.Do("do InvitePartnerCommand");
        // Single also proves that the earlier mail invite was removed. A phone invite is stored
        // with Type 2 and the number as To, which Invite.For compares with the member's Phone.
        Assert.Equal((2, "0701234567"), (app.Store.Invites.Single().Type, app.Store.Invites.Single().To));
    }

    [Fact]
    public void J59_MemberLeavesTheFamily()
    {
        Member bert = null;
        // Bert joins the member's existing family, so he is shown as the partner, with his first
        // name in PartnerLine1.
        using var app = MoreTab((st, anna) => bert = Other(st, "Bert", anna.FamilyId));
        app.Do("do MyFamilyViewTapCommand");
        Assert.Equal("Bert", app.Vm<MyFamilyViewModel>().PartnerLine1);
        app.Do("do PartnerMenuCommand");
        app.Do("answer Separate Accounts");
        app.Do("set AgrementChecked true");
        app.Do("do SendRequestCommand");
        Assert.Equal(("MyFamilyView", true), (app.Page, app.Vm<MyFamilyViewModel>().AddPartnerDetailsAvailable));
        // After separating, the two are in different families, and Bert owns the family he is in.
        Assert.NotEqual(bert.FamilyId, Anna(app).FamilyId);
        Assert.Equal(bert.Id, app.Store.Families[bert.FamilyId].OwnerId);
    }

    // Rules the family pages check before anything is sent.

    [Theory]
    [InlineData(-31, false)]
    [InlineData(-29, true)]
    [InlineData(290, true)]
    [InlineData(320, false)]
    public void DueDateMustBeFromAMonthAgoToTenMonthsAhead(int days, bool valid)
    {
        // Ten nulls suffice because only the ChildDate check runs. -29 and 290 days are inside the
        // window of one month back to ten months ahead (about 304 days); -31 and 320 are outside
        // it.
        var vm = new PregnancyViewModel(null, null, null, null, null, null, null, null, null, null) { ChildDate = DateTime.Today.AddDays(days) };
        Assert.Equal(valid, vm.IsValid);
    }

    [Theory]
    [InlineData(SkinTone.Dark, false)]
    [InlineData(SkinTone.Light, true)]
    public void SkinToneCanBeSavedOnlyWhenChanged(SkinTone picked, bool valid)
    {
        // The child passed in already has Dark. Picking Dark again leaves nothing to save, so
        // IsValid is false, while Light makes it true.
        var vm = new SelectSkinToneViewModel(null, null, null, null, null, null, null, null, null, null);
        vm.ApplyQueryAttributes(new Dictionary<string, object> { { "Children", new Children { SkinTone = SkinTone.Dark } } });
        vm.SelectSkinToneCommand.Execute(vm.Options.First(o => o.SkinTone == picked));
        Assert.Equal(valid, vm.IsValid);
    }
}
