// The story feed tab: the feed, quizzes and polls, likes, comments, posts, hiding/reporting, notifications (jobs J23-J29).
using System.Net.Http.Headers;
using ClubApi;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Services;
using GarriTix.Services.ApiService.Models;
using GarriTix.Tests.App;
using GarriTix.ViewModels.Story;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GarriTix.Tests.Jobs;

// Other members in the backend, and what their own apps would ask the backend for.
static class People
{
    // A fresh app process has no message recipients left over from an earlier session.
    public static AppSession Start()
    {
        // WeakReferenceMessenger.Default is static and outlives each AppSession, so without this
        // reset, view models registered in an earlier test could still receive this test's
        // messages.
        WeakReferenceMessenger.Default.Reset();
        return AppSession.StartLoggedIn();
    }

    /// <summary>
    /// Puts a member straight into the store with fresh ids, an email made from the lowercased
    /// first name and a family of their own. With friend set, the friendship is recorded on both
    /// members so either side sees it.
    /// </summary>
    public static Member Add(AppSession app, string first, bool friend = false)
    {
        var st = app.Store;
        var m = new Member { Id = st.NewId(), ProfileId = st.NewId(), Email = $"{first.ToLowerInvariant()}@example.se", Password = "Secret123", First = first, Last = "Berg", Status = 2 };
        st.Members[m.Id] = m;
        st.NewFamily(m);
        if (friend)
            (_, _) = (m.Friends.Add(app.Member.Id), app.Member.Friends.Add(m.Id));
        return m;
    }

    public static Post Post(AppSession app, Member by, string text, int minutesAgo = 0)
    {
        // Created is set back by minutesAgo from the store's clock, so a larger value makes an
        // older post. Feed uses 2 for the friend's post and 1 for the member's own, which puts the
        // own post first.
        var p = new Post { Id = app.Store.NewId(), AuthorId = by.Id, FamilyId = by.FamilyId, Text = text, Created = Store.Now().AddMinutes(-minutesAgo) };
        app.Store.Posts.Add(p);
        return p;
    }

    public static async Task Call(AppSession app, Member m, string pathAndQuery, string body = "{}")
    {
        // Acts as another member's app by storing a bearer token of t plus the member id, valid
        // for a day, for the request below.
        app.Store.Tokens["t" + m.Id] = (m.Id, DateTime.Now.AddDays(1));
        using var http = new HttpClient { BaseAddress = new Uri(app.Backend.Urls.First()) };
        // EnsureSuccessStatusCode below throws on any non-success reply, so a refused call fails
        // the test.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "t" + m.Id);
        (await http.PostAsync("ClubApp.ful/api/" + pathAndQuery, new StringContent(body, null, "application/json"))).EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The failure message lists every host output line, to show what was printed instead.
    /// </summary>
    public static void Saw(AppSession app, string start) => Assert.True(app.Host.Lines.Any(l => l.StartsWith(start)), string.Join("\n", app.Host.Lines));
    /// <summary>
    /// FindIndex gives -1 when no item matches, which the tests use to assert that a post left the
    /// feed.
    /// </summary>
    public static int Index(AppSession app, Func<StoryItem, bool> which) => app.Vm<StoryViewModel>().StoryItemsList.ToList().FindIndex(i => which(i));
}

[Collection("App")]
public class StoryTests
{
    // Anna pulls the feed down after Bo (a friend) and she have posted.
    static (AppSession App, Member Bo, Post BoPost, Post Own) Feed()
    {
        var app = People.Start();
        var bo = People.Add(app, "Bo", friend: true);
        var (boPost, own) = (People.Post(app, bo, "Bo's first post", 2), People.Post(app, app.Member, "Anna's own post", 1));
        // Refreshing reloads the feed so that both new posts are in it.
        app.Do("do RefreshCommand");
        return (app, bo, boPost, own);
    }

    static int Post(AppSession app, Post p) => People.Index(app, i => i.StoryId == p.Id);

    [Fact]
    public void J23_FeedShowsFamilyAndFriendsPostsAndTheClubsContent()
    {
        var (app, bo, boPost, _) = Feed();
        using var _app = app;
        var vm = app.Vm<StoryViewModel>();
        // The member's own post is one minute old and the friend's is two, so the own post comes
        // first.
        Assert.Equal(["Anna's own post", "Bo's first post"], vm.StoryItemsList.Take(2).Select(i => i.Text));
        // From the friend's post on, the card types must follow in exactly this order.
        Assert.Equal(["user_post_no_image", "snackable_tip_of_week", "snackable_true_false", "snackable_true_false", "snackable_poll", "campaign", "articlepost", "offer", "video_campaign"],
            vm.StoryItemsList.Skip(1).Select(i => i.StoryType));
        Assert.True(vm.ArticlesList.Last().IsNavigateLocalItem);
        app.Do("tap Show More"); // the article strip's last tile
        Assert.Equal("ArticleLibraryView", app.Page);
        app.Do("back");

        // Each card draws its own controls: the post's text, the offer's button, the video's play icon, the article's card.
        app.Do("tap Bo's first post");
        Assert.Equal(("StoryFeedCommentView", "Bo's first post"), (app.Page, app.Vm<StoryFeedCommentViewModel>().Post.Text));
        app.Do("back");
        app.Do("tap Get the offer");
        Assert.Equal(("OffersAndBenefitsDetailsView", "20% off diapers"), (app.Page, app.Vm<ViewModels.OffersBenefits.OffersAndBenefitsDetailsViewModel>().OfferDetails.Heading));
        app.Do("back");
        app.Do("tap PlayIcon");
        Assert.Equal("SimpleWebView", app.Page);
        app.Do("back");
        app.Do("tap Read More");
        Assert.Equal("ArticleView", app.Page);

        // Scrolled to its end, the feed loads its next page (ten a page).
        app.Do("back");
        // These posts are 11 to 25 minutes old, so all are older than the first two posts.
        for (var i = 1; i <= 15; i++)
            People.Post(app, bo, $"Bo's post {i}", 10 + i);
        app.Do("do RefreshCommand");
        // Refreshing starts over with a single page of ten.
        Assert.Equal(10, vm.StoryItemsList.Count);
        app.Do("scroll NewsListView");
        Assert.Equal(20, vm.StoryItemsList.Count);
        app.Do("scroll NewsListView");
        // Counting distinct cursor ids shows thirty items after two scrolls, with none loaded
        // twice.
        Assert.Equal(30, vm.StoryItemsList.Select(i => i.CursorId).Distinct().Count());
        // All fifteen added posts have arrived by then.
        Assert.Equal(15, vm.StoryItemsList.Count(i => i.Text.StartsWith("Bo's post")));
        app.Do("scroll NewsListView");
        app.Do("tap Free baby book"); // a tile of the offers carousel, at the feed's end
        Assert.Equal(("OffersAndBenefitsDetailsView", "Free baby book"), (app.Page, app.Vm<ViewModels.OffersBenefits.OffersAndBenefitsDetailsViewModel>().OfferDetails.Heading));
    }

    [Fact]
    public void J24_QuizAndPollAnswersTurnIntoResults()
    {
        using var app = People.Start();
        var items = app.Vm<StoryViewModel>().StoryItemsList;
        app.Do("tap True"); // the first quiz in view; its card becomes a result card
        // Because the first quiz now shows a result card, this tap reaches the next quiz.
        app.Do("tap False"); // the next quiz
        app.Do("tap 5 to 7 hours");
        // Choosing an option and then tapping Vote submits the poll.
        app.Do("tap Vote");
        app.Do("tap Your Answer: True"); // the first result card: nothing happens, and the feed still opens an article
        app.Do("tap Read More");
        Assert.Equal("ArticleView", app.Page);
        app.Do("back");

        Assert.Equal(["Your Answer: True", "Your Answer: False"], items.Where(i => i.StoryType == "snackable_true_false_result").Select(i => i.Statistics.YourAnswerString));
        var poll = People.Index(app, i => i.StoryType == "snackable_poll_result");
        // The only vote cast is on the second option, so that option shows 100%.
        Assert.Equal(["0%", "100%", "0%"], items[poll].Options.Select(o => o.ResultPercentageText));
        // Order sorts the store's vote entries, so the comparison does not depend on the order in
        // which they are stored.
        Assert.Equal([((app.Member.Id, 9002), 1), ((app.Member.Id, 9003), 2), ((app.Member.Id, 9009), 0)], app.Store.Votes.Select(v => (v.Key, v.Value)).Order());

        app.Do("do RefreshCommand");
        // After a refresh, the answer comes back from the backend and is still marked as the
        // member's own.
        Assert.Equal("5 to 7 hours", items.Single(i => i.StoryType == "snackable_poll_result").AnsweredOptions.Single(o => o.IsYourAnswer).Text);
    }

    [Fact]
    public void J25_LikeAPostAndSeeWhoLiked()
    {
        using var app = People.Start();
        var boPost = People.Post(app, People.Add(app, "Bo", friend: true), "Bo's first post");
        app.Do("do RefreshCommand");
        app.Do("tap Like"); // the like control of the first post in view
        Assert.Equal([app.Member.Id], boPost.Likes);
        // A second tap takes the like back and a third gives it again, leaving one like.
        app.Do("tap Like");
        Assert.Empty(boPost.Likes);
        app.Do("tap Like");
        Assert.Equal("Like (1)", app.Vm<StoryViewModel>().StoryItemsList[Post(app, boPost)].LikesCount);

        // Tapping the count opens the list of people who liked the post.
        app.Do("tap Like (1)");
        var likes = app.Vm<StoryFeedLikeViewModel>();
        Assert.Equal(("StoryFeedLikeView", "1 like", "Anna Svensson"), (app.Page, likes.PageTitle, likes.PeopleWhoLikePost.Single().FullName));
    }

    [Fact]
    public void J26_WriteAndEditACommentAndTheFeedCountsIt()
    {
        var (app, _, boPost, own) = Feed();
        using var _app = app;
        app.Do("tap Bo's first post"); // its text: the second card
        app.Do("set Comment.Value Nice post!");
        app.Do("do AddCommentCommand");
        // Editing takes three steps: open the comment for editing, set its new text, then commit
        // it.
        app.Do("do EditCommentCommand CommentsList[0]");
        app.Do("set CommentsList[0].UpdatedText Really nice post!");
        app.Do("do EditCommand CommentsList[0]");

        Assert.Equal("Really nice post!", app.Vm<StoryFeedCommentViewModel>().CommentsList.Single().Text);
        // The backend holds the edited text with the logged-in member as author.
        Assert.Equal(("Really nice post!", app.Member.Id), (boPost.Comments.Single().Text, boPost.Comments.Single().AuthorId));
        app.Do("back");
        Assert.Equal((0, 1), (Post(app, own), Post(app, boPost))); // the post came back to its own card
        Assert.Equal(1, app.Vm<StoryViewModel>().StoryItemsList[Post(app, boPost)].Comments);
        Assert.Contains("Comment(1)", app.Do("page")); // the card put back is drawn anew
    }

    [Fact]
    public void J27_WriteAPostWithATagThenEditIt()
    {
        using var app = People.Start();
        var earlier = People.Post(app, app.Member, "Anna's earlier post", 5);
        app.Do("do RefreshCommand");
        app.Do($"do ListItemSelectCommand StoryItemsList[{Post(app, earlier)}]"); // its page, left open before the edit below
        app.Do("back");
        app.Do("do AddStoryCommand");
        var vm = app.Vm<StoryPostViewModel>();
        app.Do("set PostMessage Hi");
        app.Do("do TextChangeCommand");
        // A two-letter message is not enough to publish.
        Assert.False(vm.CanPublish);

        app.Do("set PostMessage Our first ultrasound!");
        app.Do("do TextChangeCommand");
        // Tapping Bump tags the post with the family's only child profile, as asserted below.
        app.Do("tap Bump");
        foreach (var name in new[] { "a.jpg", "b.jpg" })
        {
            // Each picture is staged by pick; the add-media button and the Pick Photo answer then
            // take it.
            app.Do("pick " + PhotoBookTests.Picture(name, PhotoBookTests.Jpeg(1200, 900)));
            app.Do("do AddMediaFromButtonCommand");
            app.Do("answer Pick Photo");
        }
        app.Do("do PublishPostCommand");
        People.Saw(app, "TOAST Your Post Has Now Been Published");
        // The earlier post is the only other one, so Single finds the new post.
        var post = app.Store.Posts.Single(p => p != earlier);
        var bump = app.Store.Fam(app.Member).Kids.Single().ProfileId;
        Assert.Equal(("StoryView", "Our first ultrasound!", bump, DateTime.Today), (app.Page, post.Text, post.Tags.Single(), post.Date.Date));
        Assert.Equal(2, post.Media.Count);

        var first = post.Media[0].Url;
        // The earlier post's index is kept from before the edit, so the final check can reopen
        // that same item.
        var earlierAt = Post(app, earlier);
        app.Do($"do DirectEditCommand StoryItemsList[{Post(app, post)}]");
        app.Do("set PostMessage Our first ultrasound, week 20!");
        app.Do("do TextChangeCommand");
        // One picture is removed and c.jpg is added, so the count stays at two.
        app.Do("tap RemoveMedia1");
        app.Do("pick " + PhotoBookTests.Picture("c.jpg", PhotoBookTests.Jpeg(900, 1200)));
        app.Do("do AddMediaFromButtonCommand");
        app.Do("answer Pick Photo");
        app.Do("do PublishPostCommand");
        Assert.Equal(("StoryView", "Our first ultrasound, week 20!", bump), (app.Page, post.Text, post.Tags.Single()));
        // The last path segment of each media URL must be a key in the store's media, so both
        // pictures are stored.
        Assert.Equal(2, post.Media.Count(m => app.Store.Media.ContainsKey(m.Url.Split('/')[^1])));
        // No media URL from the first picture of the first publish remains.
        Assert.DoesNotContain(first, post.Media.Select(m => m.Url));

        app.Do($"do ListItemSelectCommand StoryItemsList[{earlierAt}]"); // the earlier post's item still holds that post
        Assert.Equal(("StoryFeedCommentView", "Anna's earlier post"), (app.Page, app.Vm<StoryFeedCommentViewModel>().Post.Text));
    }

    [Fact]
    public void J28_HideReportOrDeleteAPost()
    {
        var (app, _, boPost, own) = Feed();
        using var _app = app;
        app.Do("tap PostMenu"); // the menu of the first post in view: her own
        // Deleting needs a confirmation; the post then leaves both the feed and the store.
        app.Do("answer Delete Post");
        app.Do("answer Remove");
        Assert.Equal((-1, false), (Post(app, own), app.Store.Posts.Contains(own)));

        app.Do("tap PostMenu"); // now Bo's
        // Choosing Undo right after hiding leaves nothing hidden.
        app.Do("answer Hide Post");
        app.Do("answer Undo");
        Assert.Empty(app.Member.Hidden);

        app.Do("tap PostMenu");
        app.Do("answer Report");
        app.Do("tap Suspected spam");
        app.Do("tap Report");
        // WaitIdle lets pending work finish before the output lines are checked for the report and
        // its toast.
        app.Host.WaitIdle();
        People.Saw(app, $"REPORT postId={boPost.Id} by {app.Member.Email}: Suspected spam");
        People.Saw(app, "TOAST Report Post Desc");

        app.Do("tap PostMenu");
        // Confirming with Ok keeps the post hidden and takes it out of the feed.
        app.Do("answer Hide Post");
        app.Do("answer Ok");
        Assert.Equal([boPost.Id], app.Member.Hidden);
        Assert.Equal(-1, Post(app, boPost));
    }

    [Fact]
    public async Task J29_NotificationsOpenTheCommentAndAcceptAFriend()
    {
        var (app, bo, _, own) = Feed();
        using var _app = app;
        // This member is added without a friendship, so it sends a friend request through the
        // backend.
        var cia = People.Add(app, "Cia");
        // Both actions come from the other members' apps through the backend, not through this
        // session.
        await People.Call(app, cia, $"v1/member/sendfriendrequest?gbwUserId={app.Member.Id}");
        await People.Call(app, bo, $"v1/addcomment?parentPostId={own.Id}", "{\"Comment\":\"Lovely\"}");
        // After leaving the story tab and returning to it, its count shows both new notifications.
        app.Tab("HamburgerMenu");
        app.Tab("Story");
        Assert.Equal(2, app.Vm<StoryViewModel>().NotificationCount);

        app.Do("do ShowNotificationsCommand");
        var vm = app.Vm<NotificationsViewModel>();
        Assert.Equal(["Bo Berg commented on your post", "Cia Berg wants to be your friend"], vm.NotificationItems.Select(n => n.Title).Order());
        // The friend request is accepted by its position in the list, which is found by its title.
        app.Do($"do AcceptCommand NotificationItems[{vm.NotificationItems.ToList().FindIndex(n => n.Title.StartsWith("Cia"))}]");
        Assert.Contains(cia.Id, app.Member.Friends);

        // Once accepted, the request leaves the list, so Single gets the comment notification;
        // selecting it opens the post's comments.
        app.Host.Run(() => vm.SelectedItem = vm.NotificationItems.Single());
        app.Host.WaitIdle();
        Assert.Equal(("StoryFeedCommentView", "Lovely"), (app.Page, app.Vm<StoryFeedCommentViewModel>().CommentsList.Single().Text));
        // Every notification of the member is read afterwards.
        Assert.All(app.Store.Notes.Where(n => n.UserId == app.Member.Id), n => Assert.True(n.Read));
    }

    // Marking chosen notifications as read sends their ids, so the others stay unread.
    [Fact]
    public async Task OnlyTheChosenNotificationsAreMarkedAsRead()
    {
        var (app, bo, _, own) = Feed();
        using var _app = app;
        foreach (var text in new[] { "Lovely", "Sweet" })
            await People.Call(app, bo, $"v1/addcomment?parentPostId={own.Id}", $"{{\"Comment\":\"{text}\"}}");
        var notes = app.Store.Notes.Where(n => n.UserId == app.Member.Id).ToList();
        var service = app.Host.Services.GetRequiredService<IInAppNotificationService>();
        // Only the first id is sent, so only the first notification becomes read.
        Assert.True(await app.Host.Run(() => service.MarkNotificationsAsRead([notes[0].Id])));
        Assert.Equal([true, false], notes.Select(n => n.Read));
    }

    // Error path: the like is shown at once and taken back when the backend refuses it.
    [Fact]
    public void ALikeTheBackendRefusesIsTakenBack()
    {
        var (app, bo, boPost, _) = Feed();
        using var _app = app;
        // With comments turned off for the friend's family, the backend refuses the like, as the
        // alert shows.
        app.Store.Fam(bo).AllowComments = false;
        app.Do($"do LikesCommand StoryItemsList[{Post(app, boPost)}]");
        People.Saw(app, "ALERT : Likes are turned off for this post.");
        var item = app.Vm<StoryViewModel>().StoryItemsList[Post(app, boPost)];
        // The item is set back to not liked with zero likes, and the store holds no like.
        Assert.Equal((false, 0), (item.LikedByMe, item.Likes));
        Assert.Empty(boPost.Likes);
    }

    // Scrolling near the end asks for the items older than the last one shown, so none is shown twice.
    [Fact]
    public void ScrollingLoadsTheOlderItemsAfterTheLastOneShown()
    {
        using var app = People.Start();
        var bo = People.Add(app, "Bo", friend: true);
        // Post 1 is the newest and Post 12 the oldest.
        for (var i = 1; i <= 12; i++)
            People.Post(app, bo, $"Post {i}", minutesAgo: i);
        app.Do("do RefreshCommand");
        var vm = app.Vm<StoryViewModel>();
        Assert.Equal(10, vm.StoryItemsList.Count);

        // Item 7 appearing, near the end of the ten, asks for the next page just as a scroll
        // would.
        app.Host.Run(() => vm.ListItemAppearingCommand.Execute(new ItemVisibilityEventArgs(vm.StoryItemsList[7], 7)));
        app.Host.WaitIdle();
        // The next page starts after the last item shown, with the two remaining posts and then
        // club content.
        Assert.Equal(["Post 11", "Post 12", "Read a book together every evening."], vm.StoryItemsList.Skip(10).Take(3).Select(i => i.Text));
        // Twenty distinct cursor ids mean that no item was loaded twice.
        Assert.Equal(20, vm.StoryItemsList.Select(i => i.CursorId).Distinct().Count());
    }
}
