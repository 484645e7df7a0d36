// My friends: the list, search and requests, a friend's profile, inviting by e-mail (jobs J30-J32).
using GarriTix.Tests.App;
using GarriTix.ViewModels.MyFriends;
using Xunit;

namespace GarriTix.Tests.Jobs;

[Collection("App")]
public class FriendsTests
{
    // Anna opens My friends from the More tab.
    static AppSession Friends(Action<AppSession> arrange = null)
    {
        var app = People.Start();
        // arrange runs before the menu opens, so any members, friends or requests it adds are
        // there when My friends first loads.
        arrange?.Invoke(app);
        app.Tab("HamburgerMenu");
        app.Do("do FriendFollowersTapCommand");
        return app;
    }

    static MyFriendsViewModel List(AppSession app) => app.Vm<MyFriendsViewModel>();

    [Fact]
    public async Task J30_FindAMemberSendARequestAndAcceptOne()
    {
        using var app = Friends();
        // With no friends yet, the page shows its empty-result title.
        Assert.Equal(("MyFriendsView", "The GarriTix Is More Fun With Friends"), (app.Page, List(app).TitleEmptyResult));
        // Four members are added to the backend store; each returned Member is used later for
        // calls made in that member's name.
        var (bo, cia, dag, eva) = (People.Add(app, "Bo"), People.Add(app, "Cia"), People.Add(app, "Dag"), People.Add(app, "Eva"));

        app.Do("type Search Persons bo");
        app.Do("key Enter");
        // Searching bo returns only the matching member, with full name and e-mail.
        Assert.Equal(("Bo Berg", "bo@example.se"), (List(app).Friends.Single().FullName, List(app).Friends.Single().Email));
        app.Do("tap Add Friend");
        People.Saw(app, "TOAST Successfully Sent Friend Req");
        var sent = app.Store.FriendRequests.Single();
        // The stored request runs from the logged-in member to bo.
        Assert.Equal((app.Member.Id, bo.Id), (sent.From, sent.To));

        // From a search result's profile.
        app.Do("type Search Persons eva");
        app.Do("key Enter");
        app.Do("tap eva@example.se");
        Assert.Equal(("MyFriendsProfileView", "Send A Friend Request To See Posts And More"), (app.Page, app.Vm<MyFriendsProfileViewModel>().TitleEmptyResult));
        app.Do("tap Add Friend");
        Assert.Contains(app.Store.FriendRequests, r => (r.From, r.To) == (app.Member.Id, eva.Id));

        // These calls act as the other members through the backend: bo approves the sent request,
        // and cia and dag each send one to the logged-in member.
        await People.Call(app, bo, $"v1/member/approvefriendrequest?friendRequestId={sent.Id}");
        await People.Call(app, cia, $"v1/member/sendfriendrequest?gbwUserId={app.Member.Id}");
        await People.Call(app, dag, $"v1/member/sendfriendrequest?gbwUserId={app.Member.Id}");
        // Going back and opening My friends again reloads the list from the backend.
        app.Do("back");
        app.Do("do FriendFollowersTapCommand");
        // Pending requests, including the one sent to eva from the app, come before the one
        // friend; each tuple is name, IsFriend and HasPendingFriendRequest.
        Assert.Equal([("Cia Berg", false, true), ("Dag Berg", false, true), ("Eva Berg", false, true), ("Bo Berg", true, false)],
            List(app).Friends.Select(f => (f.FullName, f.IsFriend, f.HasPendingFriendRequest)));

        // The denial reaches cia's request and the acceptance reaches dag's, as the asserts below
        // show.
        app.Do("tap Deny Friend Request");
        app.Do("answer Cancel Friend Request");
        app.Do("tap Accept");
        People.Saw(app, "TOAST Accepted Friend");
        Assert.Equal([bo.Id, dag.Id], app.Member.Friends.Order());
        Assert.DoesNotContain(app.Store.FriendRequests, r => r.From == cia.Id);

        // Removing one of the two friends leaves one.
        app.Do("tap Remove As Friend");
        app.Do("answer Remove As Friend");
        Assert.Single(app.Member.Friends);
    }

    [Fact]
    public void J31_AFriendsProfileShowsTheirPostsToLikeAndOpen()
    {
        ClubApi.Member bo = null;
        ClubApi.Post post = null;
        // The friend and the post are made in arrange, before the page opens, so the profile shows
        // the post at once.
        using var app = Friends(a => { bo = People.Add(a, "Bo", friend: true); post = People.Post(a, bo, "Bo's first post"); });
        app.Do("do ListItemSelectCommand Friends[0]");
        var profile = app.Vm<MyFriendsProfileViewModel>();
        Assert.Equal(("MyFriendsProfileView", "Bo's first post"), (app.Page, profile.PostItemsList.Single().Text));

        app.Do("tap Like");
        // The like is stored against the logged-in member, and the shown count rises to 1.
        Assert.Equal([app.Member.Id], post.Likes);
        Assert.Equal(1, profile.PostItemsList.Single().Likes);
        app.Do("do ListItemSelectCommand PostItemsList[0]");
        Assert.Equal("StoryFeedCommentView", app.Page);
        app.Do("back");
        // Coming back from the comment view keeps the single post in the profile's list.
        Assert.Single(profile.PostItemsList);

        // On a friend's profile, ButtonActionCommand asks to remove the friend; confirming goes
        // back to My friends.
        app.Do("do ButtonActionCommand");
        app.Do("answer Remove As Friend");
        Assert.Equal(("MyFriendsView", false), (app.Page, app.Member.Friends.Contains(bo.Id)));
    }

    [Fact]
    public void J32_InviteAFriendByEmail()
    {
        using var app = Friends();
        app.Do("do ShowInviteFriend");
        // An address with nothing after the at sign fails validation, so no mail is stored and the
        // page stays open.
        app.Do("set Email.Value anna.friend@");
        app.Do("do InviteFriendCommand");
        Assert.Equal(("InviteFriendView", "Please Enter A Valid Email"), (app.Page, app.Vm<InviteFriendViewModel>().Email.Errors.Single()));
        Assert.Empty(app.Store.Mails);

        app.Do("set Email.Value anna.friend@example.se");
        app.Do("do InviteFriendCommand");
        People.Saw(app, "ALERT Invite Friend: Invite Email Sent");
        app.Do("answer Ok");
        Assert.Equal("MyFriendsView", app.Page);
        // The mail's text starts with the sender's full name.
        Assert.StartsWith("MAIL to anna.friend@example.se: Anna Svensson invites you to the club:", app.Store.Mails.Single());
    }

    // Error path: the request was withdrawn before Anna accepts it; the backend's reason is shown.
    [Fact]
    public async Task AcceptingAWithdrawnRequestShowsWhy()
    {
        ClubApi.Member cia = null;
        // The pending request from cia is put straight into the store, so it exists before My
        // friends loads.
        using var app = Friends(a => { cia = People.Add(a, "Cia"); a.Store.FriendRequests.Add(new ClubApi.FriendRequest { Id = a.Store.NewId(), From = cia.Id, To = a.Member.Id }); });
        // cia cancels it through the backend after the list has loaded, so the page still offers
        // Accept.
        await People.Call(app, cia, $"v1/member/cancelfriendrequest?requestId={app.Store.FriendRequests.Single().Id}");
        app.Do("tap Accept");
        // The backend's reason appears in an alert with an empty title.
        People.Saw(app, "ALERT : Unknown friend request.");
        Assert.Empty(app.Member.Friends);
    }
}
