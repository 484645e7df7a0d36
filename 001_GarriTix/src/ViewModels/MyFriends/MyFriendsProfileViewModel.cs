/*
 * Shows one person's profile: when navigation delivers a friend record, it loads that person's
 * recent posts and picks an empty-state message from the friendship state. It also exposes
 * commands that change the friendship or act on a post. ApplyQueryAttributes is the entry point.
 * It sets MyFriendsInfo, which GetUserProfileAsync, UpDateButton and ButtonActionAsync read
 * afterwards. IsLoading is shared state: it is true from construction until loading finishes, and
 * ButtonActionAsync and NavigateToOtherView ignore taps while it is set. A successful friendship
 * change shows a toast and navigates back, and sending a request also broadcasts a message that
 * MyFriendsViewModel listens for.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.MyFriends;

using MyFriends = GarriTix.Services.ApiService.Models.MyFriends;

public class MyFriendsProfileViewModel :
    BaseViewModel
{
    private readonly IClubAppFriendsAndFollowers clubAppFriendsAndFollowers;
    private readonly IClubAppStory clubAppStory;

    #region Constructor

    /// <summary>
    /// IsLoading starts true, so taps before the profile has loaded are ignored. ShowFrame starts
    /// false, so the friendship button stays hidden until UpDateButton runs.
    /// </summary>
    public MyFriendsProfileViewModel(IClubAppFriendsAndFollowers clubAppFriendsAndFollowers, IClubAppStory clubAppStory, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppStory = clubAppStory;
        this.clubAppFriendsAndFollowers = clubAppFriendsAndFollowers;
        ShowNavbarBackButton = true;
        ShowFrame = false;
        IsLoading = true;
    }
    #endregion

    #region Overridden Methods

    /// <summary>
    /// This is async void, so the caller does not wait for it. An empty query does nothing and
    /// leaves IsLoading true. A non-empty query must hold the key "MyFriends" with a MyFriends
    /// value, or the lookup or the cast throws.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            IsLoading = true;
            ShowFrame = false;
            // The progress dialog is disposed when this block ends, so it covers the load, the
            // list fill and the delay.
            using (DialogService.GetProgress(""))
            {
                MyFriendsInfo = (Services.ApiService.Models.MyFriends)query["MyFriends"];
                // A null result means no connection or an unsuccessful call, and it falls through
                // to the empty-state branch.
                var friendPosts = await GetUserProfileAsync();

                if (friendPosts != null && friendPosts.UserPosts.Any())
                {
                    TitleEmptyResult = string.Empty;
                    ShowIntroLabel = false;

                    foreach (var post in friendPosts.UserPosts)
                    {
                        PostItemsList.Add(post);
                    }

                    // Each post is already announced by Add; this line raises an extra change
                    // notice for the property itself.
                    OnPropertyChanged(nameof(PostItemsList));
                }
                else
                {
                    // Friends see the no-posts text. A non-friend with a pending request sees the
                    // waiting-for-acceptance text. Anyone else is told to send a request.
                    TitleEmptyResult = MyFriendsInfo.IsFriend ? AppResources.There_Are_No_Posts_To_Display : MyFriendsInfo.HasPendingFriendRequest ? AppResources.Once_Your_Friend_Request_Has_Been_Accepted_And_More : AppResources.Send_A_Friend_Request_To_See_Posts_And_More;
                    ShowIntroLabel = true;
                }

                UpDateButton();

                await Task.Delay(100);

                IsLoading = false;
                // The base implementation is reached only when the query was non-empty.
                base.ApplyQueryAttributes(query);
            }
        }
    }

    #endregion

    void UpDateButton()
    {
        // The friendship action frame is visible only for non-friends, which covers pending
        // requests and strangers.
        ShowFrame = !MyFriendsInfo.IsFriend;
    }

    #region Bindable Properties

    public MyFriends MyFriendsInfo
    {
        get => _myFriendsInfo;
        set => SetProperty(ref _myFriendsInfo, value);
    }
    /// <summary>
    /// This starts as an empty instance rather than null, so bindings have an object to read before
    /// navigation supplies the real one.
    /// </summary>
    MyFriends _myFriendsInfo = new MyFriends();

    public string TitleEmptyResult
    {
        get => _titleEmptyResult;
        set => SetProperty(ref _titleEmptyResult, value);
    }
    string _titleEmptyResult = string.Empty;

    public bool ShowIntroLabel
    {
        get => _showIntroLabel;
        set => SetProperty(ref _showIntroLabel, value);
    }
    bool _showIntroLabel;

    public bool ShowFrame
    {
        get => _showFrame;
        set => SetProperty(ref _showFrame, value);
    }
    bool _showFrame;

    public ObservableCollection<UserPost> PostItemsList
    {
        get => _postItemsList;
        set => SetProperty(ref _postItemsList, value);
    }
    ObservableCollection<Services.ApiService.Models.UserPost> _postItemsList = new ObservableCollection<UserPost>();

    #endregion

    #region Commands

    /// <summary>
    /// Each getter builds a new Command every time it is read.
    /// </summary>
    public ICommand ButtonActionCommand { get { return new Command<object>(async (_) => await ButtonActionAsync()); } }
    public ICommand ListItemSelectCommand { get { return new Command<object>(async (e) => await InitListItemSelectCommand(e)); } }
    public ICommand MoreCommand { get { return new Command<object>(async (e) => await InitMoreCommand(e)); } }
    public ICommand LikesCommand { get { return new Command<object>(async (e) => await InitLikesCommand(e)); } }
    public ICommand ViewItemsDetailsCommand { get { return new Command<object>((e) => PerformViewItemsDetailsCommand(e)); } }

    /// <summary>
    /// This returns true and has no other effect.
    /// </summary>
    bool PerformViewItemsDetailsCommand(object o)
    {
        return true;
    }

    /// <summary>
    /// The result is the Model on success. It is null when offline or when the call fails without
    /// throwing. It is an empty UserPostResponse after an exception, which is logged first.
    /// </summary>
    async Task<UserPostResponse?> GetUserProfileAsync()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            try
            {
                var userId = MyFriendsInfo.GbwUserId;
                // The window runs from the same calendar day one year ago up to today, and 5 is
                // passed as the items argument.
                var startDate = DateTime.Today.AddYears(-1);
                var endDate = DateTime.Today;
                var items = 5;

                var result = await clubAppStory.UserProfile(userId, startDate, endDate, items);
                if (result != null && result.WasSuccessful && result.Model != null)
                {
                    return result.Model;
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object>
                {
                    { "Info", "Error in MyFriendsProfileViewModel GetUserProfileAsync" }
                };
                LogService.ReportError(ex, properties);
                return new UserPostResponse();
            }
        }
        return null;
    }

    /// <summary>
    /// There are three paths: a friend is offered removal, a pending request is offered
    /// cancellation, and anyone else gets a request sent at once with no confirmation. The friend
    /// record loaded in ApplyQueryAttributes drives the choice.
    /// </summary>
    async Task ButtonActionAsync()
    {
        if (IsLoading)
        {
            return;
        }

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            if (MyFriendsInfo.IsFriend)
            {
                var result = await DialogService.ShowActionSheetAsync(MyFriendsInfo.FullName ?? "", AppResources.Cancel, AppResources.Remove_As_Friend);
                // Any other sheet choice, such as Cancel, skips the call; IsLoading is still reset
                // below.
                if (result.Equals(AppResources.Remove_As_Friend))
                {
                    IsLoading = true;
                    // "using var" keeps the progress dialog up until the method returns, which
                    // includes the navigation back done in ShowResultAlert.
                    using var dlg = DialogService.GetProgress(AppResources.Remove_As_Friend);
                    var response = await clubAppFriendsAndFollowers.RemoveFriend($"{MyFriendsInfo.GbwUserId}");
                    await ShowResultAlert(response.WasSuccessful, AppResources.Successfully_Removed, response.ErrorMessage);
                }
            }
            else if (MyFriendsInfo.HasPendingFriendRequest)
            {
                var result = await DialogService.ShowActionSheetAsync(" " + MyFriendsInfo.FullName, AppResources.Cancel, AppResources.Cancel_Friend_Request);
                if (result.Equals(AppResources.Cancel_Friend_Request))
                {
                    IsLoading = true;
                    using var dlg = DialogService.GetProgress(AppResources.Cancel_Friend_Request);

                    // If the current user sent the request, it is cancelled; if it was received,
                    // it is denied. Both show the same toast.
                    if (MyFriendsInfo.RequestCreatedByCurrentUser)
                    {
                        var response = await clubAppFriendsAndFollowers.CancelFriendRequest($"{MyFriendsInfo.FriendRequestId}");
                        await ShowResultAlert(response.WasSuccessful, AppResources.Friend_Request_Removed, response.ErrorMessage);
                    }
                    else
                    {
                        var response = await clubAppFriendsAndFollowers.DenyFriendRequest($"{MyFriendsInfo.FriendRequestId}");
                        await ShowResultAlert(response.WasSuccessful, AppResources.Friend_Request_Removed, response.ErrorMessage);
                    }
                }
            }
            else
            {
                IsLoading = true;
                using var dlg = DialogService.GetProgress(AppResources.Saving);
                var response = await clubAppFriendsAndFollowers.SendFriendRequest($"{MyFriendsInfo.GbwUserId}");
                // Only this path passes true for sendShowFriendList, so only a sent request
                // triggers the friends-list message.
                await ShowResultAlert(response.WasSuccessful, AppResources.Successfully_Sent_Friend_Req, response.ErrorMessage, response.WasSuccessful);
            }
            IsLoading = false;
        }
        await Task.FromResult(true);
    }

    /// <summary>
    /// On success it shows a 3-second toast and goes back. On failure it toasts the server's error
    /// text and stays on the page.
    /// </summary>
    async Task ShowResultAlert(bool isSuccess, string message, string? errorMessage, bool sendShowFriendList = false)
    {
        if (isSuccess)
        {
            if (sendShowFriendList)
            {
                // MyFriendsViewModel handles this message by clearing SearchQuery, so its next
                // OnAppearingAsync reloads the friend list.
                WeakReferenceMessenger.Default.Send(new FriendRequestSentShowFriendListMessage(true));
            }

            DialogService.ShowToast(message, 3);
            await GoBack();
        }
        else
        {
            DialogService.ShowToast(errorMessage, 3);
        }
    }
    async Task InitListItemSelectCommand(object e)
    {
        await NavigateToOtherView(e);
    }

    async Task NavigateToOtherView(object e)
    {
        if (IsLoading)
        {
            return;
        }

        var selectPost = (UserPost)e;
        // Only posts whose StoryType is "userpost" or "user_post_no_image" open the comment view;
        // other types do nothing.
        if (selectPost.StoryType == "userpost" || selectPost.StoryType == "user_post_no_image")
        {
            await GoToAsync(nameof(Views.Story.StoryFeedCommentView), new Dictionary<string, object>
            {
                {Constants.StoryId, selectPost.PostId },
            });
        }
    }

    /// <summary>
    /// The new count is worked out before the call. For example, a post with Likes 4 that LikedByMe
    /// is unliked and becomes 3. One that is not liked is liked and becomes 5.
    /// </summary>
    async Task InitLikesCommand(object e)
    {
        var storyItem = (UserPost)e;

        Result<bool> response;
        int likeCount;

        if (storyItem.LikedByMe)
        {
            response = await clubAppStory.UnlikePost($"{storyItem.PostId}");
            likeCount = storyItem.Likes - 1;
        }
        else
        {
            response = await clubAppStory.LikePost($"{storyItem.PostId}");
            likeCount = storyItem.Likes + 1;
        }

        if (response.WasSuccessful)
        {
            // The analytics value is read before the toggle, so "yes" records an unlike and "no"
            // records a like.
            AnalyticsService.LogEvent("StoryLikePost", "YesNo", storyItem.LikedByMe ? "yes" : "no");

            storyItem.LikedByMe = !storyItem.LikedByMe;
            storyItem.Likes = likeCount;

            int index = PostItemsList.IndexOf(storyItem);
            if (PostItemsList.Count > index)
            {
                // Assigning the item back to its own index raises a replace notification, so the
                // row redraws with the new count.
                PostItemsList[index] = storyItem;
            }
        }
        else
        {
            await DialogService.ShowAlertAsync(
                response.ErrorMessage,
                null,
                AppResources.Ok);
        }

        await Task.FromResult(true);
    }

    async Task InitMoreCommand(object e)
    {
        var selectPost = (StoryItem)e;

        ShowContextMenuForFriendPost(selectPost);
        await Task.FromResult(true);
    }

    /// <summary>
    /// This is async void, so InitMoreCommand finishes without waiting for the menu. A choice other
    /// than hide or report does nothing.
    /// </summary>
    private async void ShowContextMenuForFriendPost(StoryItem storyItem)
    {
        var cancel = AppResources.Cancel;
        var hide = AppResources.Hide_Post;
        var report = AppResources.Report;

        var action = await DialogService.ShowActionSheetAsync("", cancel, report, hide);

        if (action.Equals(hide))
        {
            HidePost(storyItem);
        }
        if (action.Equals(report))
        {
            await GoToReportView(storyItem);
        }
    }

    private async Task GoToReportView(StoryItem selectModel)
    {
        await GoToAsync($"{nameof(Views.Story.ReportView)}", new Dictionary<string, object>
        {
            {  Constants.StoryItem, selectModel }
        }); ;
    }

    /// <summary>
    /// After a successful hide, a false result from ConfirmAsync unhides the post. The unhide uses
    /// the Id returned by the hide call, not the StoryId. A failed hide only writes a debug line.
    /// </summary>
    private async void HidePost(StoryItem storyItem)
    {
        var result = await clubAppStory.HidePost($"{storyItem.StoryId}");
        if (result.WasSuccessful)
        {
            var undoAction = await this.DialogService.ConfirmAsync(
                "",
                AppResources.Post_Hidden,
                AppResources.Ok,
                AppResources.Undo);
            if (!undoAction)
            {
                if (result.Model != null)
                {
                    _ = await clubAppStory.UnHidePost($"{result.Model.Id}");
                }
            }
        }
        else
        {
            LogService.ConsoleWriteLineDebug($"Failed to hide");
        }
    }

    /// <summary>
    /// The user confirms first. The delete result is then shown in an alert, with the server's
    /// error text when it fails.
    /// </summary>
    private async Task DeletePost(StoryItem storyItem)
    {
        var result = await DialogService.ConfirmAsync(
            AppResources.Remove_Child_Alert_Desc,
            AppResources.Delete_Post,
            AppResources.Remove,
            AppResources.Cancel);
        if (result)
        {
            var deleteResult = await clubAppStory.RemovePost($"{storyItem.StoryId}");

            if (deleteResult.WasSuccessful)
            {
                await DialogService.ShowAlertAsync(
                    AppResources.Your_Post_Has_Been_Deleted,
                    AppResources.Delete_Post,
                    AppResources.Ok);
            }
            else
            {
                await DialogService.ShowAlertAsync(
                    deleteResult.ErrorMessage,
                    AppResources.Delete_Post,
                    AppResources.Ok);
            }
        }
    }

    #endregion
}
