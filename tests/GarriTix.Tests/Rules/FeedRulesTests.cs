// Rules of the feed and notifications: how the notification list is built and which layout each item gets.
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using GarriTix.Controls;
using GarriTix.Controls.Story;
using GarriTix.Helpers.Datatemplates;
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Tests.Maui;
using Xunit;

namespace GarriTix.Tests.Rules;

[Collection("Maui")]
public class FeedRulesTests
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so the UI setup runs before every test in this
    /// class.
    /// </summary>
    public FeedRulesTests() => Ui.Install();

    // The backend's answer to the notification list call; Gate holds the answer back until released.
    sealed class Backend : IClubAppNotification
    {
        /// <summary>
        /// Returned for every page and page size, so one answer stands for the whole list.
        /// </summary>
        public Result<NotificationResponse> Answer;
        /// <summary>
        /// While set and not completed, every call waits on it, which keeps a first load running
        /// while a second one is started.
        /// </summary>
        public TaskCompletionSource Gate;
        public async Task<Result<NotificationResponse>> GetNotifications(int page, int pageSize)
        {
            if (Gate != null) await Gate.Task;
            return Answer;
        }
        /// <summary>
        /// The service under test is expected to need only GetNotifications; any other call throws
        /// and fails the test.
        /// </summary>
        public Task<Result<bool>> MarkAllNotificationsAsRead() => throw new NotImplementedException();
        public Task<Result<bool>> MarkNotificationsAsRead(List<int> notifications) => throw new NotImplementedException();
        public Task<Result<int>> GetNotificationCount() => throw new NotImplementedException();
        public Task<Result<FamilyRequestResponse>> ApproveFamilyInvite(string id) => throw new NotImplementedException();
        public Task<Result<FamilyRequestResponse>> DenyFamilyInvite(string id) => throw new NotImplementedException();
        public Task<Result<FamilyRequestResponse>> ApproveFamilyRequest(string id) => throw new NotImplementedException();
        public Task<Result<FamilyRequestResponse>> DenyFamilyRequest(string id) => throw new NotImplementedException();
    }

    /// <summary>
    /// CreateDate counts back from midnight today, so a larger hoursAgo means an older item. Stage
    /// and Period are fixed so the test can check they carry over to the model.
    /// </summary>
    static NotificationItem Item(int id, int type, int hoursAgo, int? postId = null) =>
        new() { Id = id, NotificationType = type, CreateDate = DateTime.Today.AddHours(-hoursAgo), PostId = postId, Stage = 2, Period = 5 };

    /// <summary>
    /// Builds the notification service over the given backend, with a fake log service.
    /// </summary>
    static InAppNotificationService Service(Backend backend) => new(backend, null, Fake<ILogService>.Make().It);

    [Fact]
    public async Task NotificationsAreMergedNewestFirstWithLikesAndCommentsOpeningThePost()
    {
        // Raw types used: 1 friend request, 0 in the invite list, 3 and 2 with post ids in the
        // general list. By age the items run 4, 1, 3, 2, 5, 6, which is the order expected back
        // across all three lists.
        var service = Service(new Backend { Answer = new(new NotificationResponse
        {
            FriendRequests = [Item(1, 1, 1)],
            FamilyInvites = [Item(2, 0, 3), Item(3, (int)NotificationType.FamilyRequest, 2)],
            Notifications = [Item(4, 3, 0, 40), Item(5, 2, 4, 50), Item(6, (int)NotificationType.ChangeStage, 5)],
        }) });

        Assert.True((await service.UpdateNotifications()).WasSuccessful);
        // Both raw types 3 and 2 are expected as CommentOnPost, clickable and keeping their post
        // id; requests, invites and the stage change are not clickable.
        Assert.Equal(
        [
            (4, NotificationType.CommentOnPost, true, 40), (1, NotificationType.FriendRequest, false, null), (3, NotificationType.FamilyRequest, false, null),
            (2, NotificationType.FamilyInvite, false, null), (5, NotificationType.CommentOnPost, true, 50), (6, NotificationType.ChangeStage, false, (int?)null),
        ], service.Notifications.Select(n => (n.Id, n.NotificationType, n.Clickable, n.PostId)));
        // The last item is the stage change, and it keeps the Stage and Period it came with.
        Assert.Equal((2, 5), (service.Notifications.Last().Stage, service.Notifications.Last().Period));
    }

    [Fact]
    public async Task AFailedLoadKeepsTheListAndLetsTheNextLoadRun()
    {
        var backend = new Backend { Answer = new(new NotificationResponse { FriendRequests = [Item(1, 1, 1)] }) };
        var service = Service(backend);
        await service.UpdateNotifications();

        // A result built from a message counts as failed, with that message as ErrorMessage.
        backend.Answer = new Result<NotificationResponse>("No connection");
        var failed = await service.UpdateNotifications();
        // After the failure the running flag is back to false, so a later load may start, and the
        // one item from the first load is still listed.
        Assert.Equal((false, "No connection", false), (failed.WasSuccessful, failed.ErrorMessage, service.UpdateNotificationRunning));
        Assert.Single(service.Notifications);
    }

    [Fact]
    public async Task ALoadWhileOneRunsIsTurnedAway()
    {
        var backend = new Backend { Answer = new(new NotificationResponse()), Gate = new() };
        var service = Service(backend);
        // Not awaited: the gate is still open, so this load stays in progress while the second one
        // is made.
        var first = service.UpdateNotifications();
        // The second load returns at once with the "Running" error instead of waiting.
        var second = await service.UpdateNotifications();
        // Releases the first load so it can finish and report success.
        backend.Gate.SetResult();
        Assert.Equal((false, "Running", true), (second.WasSuccessful, second.ErrorMessage, (await first).WasSuccessful));
    }

    // The name of the selector's template property that holds the chosen template.
    static string Chosen(DataTemplateSelector selector, object item)
    {
        // Gives every DataTemplate property of the selector its own new template instance. The
        // instance the selector returns can then be matched by reference to the property that
        // holds it.
        var templates = selector.GetType().GetProperties().Where(p => p.PropertyType == typeof(DataTemplate)).ToList();
        foreach (var p in templates)
            p.SetValue(selector, new DataTemplate());
        var chosen = selector.SelectTemplate(item, null);
        // Yields "other" when the returned template belongs to none of the properties, for example
        // a null.
        return templates.FirstOrDefault(p => p.GetValue(selector) == chosen)?.Name ?? "other";
    }

    /// <summary>
    /// A campaign with an image and an offer without one get different campaign layouts. A type the
    /// selector does not know falls to the user post layout without image.
    /// </summary>
    [Theory]
    [InlineData("campaign", "http://x/game.jpg", "CampaignPostDataTemplate")]
    [InlineData("offer", "", "CampaignPostWithoutImageDataTemplate")]
    [InlineData("snackable_lifehack", "", "ArticalPostDataTemplate")]
    [InlineData("snackable_true_false_result", "", "SnakableTrueFalseVotedDataTemplate")]
    [InlineData("local_add_pregnancy_or_child", "", "AddPregnancyOrChildTemplate")]
    [InlineData("a_type_added_later", "", "UserPostWithoutImageDataTemplate")]
    public void FeedItemsGetTheirLayoutByType(string type, string image, string template) =>
        Assert.Equal(template, Chosen(new StoryTypeDataTemplateSelector(), new StoryItem { StoryType = type, ImageUrl = image }));

    /// <summary>
    /// Friend requests, family invites and family requests share the answer layout; comments and
    /// stage changes share the comment layout.
    /// </summary>
    [Theory]
    [InlineData(NotificationType.FriendRequest, "FriendRequest_Template")]
    [InlineData(NotificationType.FamilyInvite, "FriendRequest_Template")]
    [InlineData(NotificationType.FamilyRequest, "FriendRequest_Template")]
    [InlineData(NotificationType.CommentOnPost, "Comment_Template")]
    [InlineData(NotificationType.ChangeStage, "Comment_Template")]
    public void RequestsAndInvitesGetTheAnswerLayout(NotificationType type, string template) =>
        Assert.Equal(template, Chosen(new NotificationTypeDataTemplateSelector(), new NotificationModel { NotificationType = type }));

    /// <summary>
    /// Only "userpost" gets the photo layout; the no-image type and a null type both get the layout
    /// without image.
    /// </summary>
    [Theory]
    [InlineData("userpost", "UserPostDataTemplate")]
    [InlineData("user_post_no_image", "UserPostWithoutImageDataTemplate")]
    [InlineData(null, "UserPostWithoutImageDataTemplate")]
    public void ProfilePostsShowPhotosOnlyForPhotoPosts(string type, string template) =>
        Assert.Equal(template, Chosen(new MyFriendsProfileTemplateSelector(), new UserPost { StoryType = type }));

    /// <summary>
    /// The navigate flag picks the library tile. An ArticleHit gets none of the selector's
    /// templates, so it comes back as "other".
    /// </summary>
    [Fact]
    public void TheArticleStripsLastTileOpensTheLibrary()
    {
        var selector = new ArticleTemplatesSelector();
        Assert.Equal("ArticleLibraryNavigateTemplate", Chosen(selector, new Article { IsNavigateLocalItem = true }));
        Assert.Equal("ArticleNavigateTemplate", Chosen(selector, new Article()));
        Assert.Equal("other", Chosen(selector, new ArticleHit()));
    }
}
