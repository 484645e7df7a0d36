/*
 * Drives a screen that shows one story post with its media, comments and likes, and lets the user
 * like it, comment on it, and manage or report the post and its comments. Navigation enters
 * through ApplyQueryAttributes, which resolves a story id and calls ReloadData. ReloadData fetches
 * the post, runs SetupViews to load comments, likes, count labels and liked state, sizes the first
 * image, and finally sets ShowControls, which gates several bound flags. Changes to likes or
 * comments update the shared Post object and, unless the screen was opened from a notification,
 * send a StoryFeedBackToStoryViewMessage carrying it. A StoryFeedCommentRefreshPostMessage
 * registered in the constructor triggers ReloadData until CleanUp unregisters it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.Story;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using ServiceHelper = EvriLia.Shared.Helpers.ServiceHelper;
using UserDetails = GarriTix.Services.ApiService.Models.UserDetails;
using GarriTix.Resources.Translations;

namespace GarriTix.ViewModels.Story;

public class StoryFeedCommentViewModel : BaseViewModel
{
    /// <summary>
    /// Each command property is expression-bodied, so every read of it builds a new Command
    /// wrapping the matching handler.
    /// </summary>
    public ICommand CancelEditCommand => new Command(async e => await InitCancelEditCommand(e));

    public ICommand EditCommand => new Command(async e => await InitEditCommand(e));

    public ICommand ShowLikesCommand => new Command(async e => await InitShowLikesCommand(e));

    public ICommand LikesCommand => new Command(async e => await InitLikesCommand(e));

    public ICommand MoreCommand => new Command(e => InitMoreCommand(e));

    public ICommand AddCommentCommand => new Command(async e => await InitAddCommentCommand(e));

    public ICommand EditCommentCommand => new Command(async e => await InitEditCommentCommand(e));

    public ICommand DeleteCommentCommand => new Command(async e => await InitDeleteCommentCommand(e));

    public ICommand CommentMoreCommand => new Command(async e => await ShowCommentMoreMenu(e));

    /// <summary>
    /// Offers a single action whose text comes from the comment's MenuItemActionText, which
    /// AddCommentsToView sets to Delete for the user's own comments and Report for others. The
    /// chosen text is compared with the localized strings, so Cancel matches neither branch and
    /// does nothing.
    /// </summary>
    private async Task ShowCommentMoreMenu(object e)
    {
        if (e == null)
        {
            return;
        }

        // Direct cast: an argument that is not a StoryComments throws InvalidCastException here.
        var comment = (StoryComments)e;
        var _memberService = ServiceHelper.GetService<IMemberService>();

        var result = await DialogService.ShowActionSheetAsync(AppResources.GarriTix, AppResources.Cancel, null,
            new[] { "", comment.MenuItemActionText });

        if (result.Equals(AppResources.Delete))
        {
            await InitDeleteCommentCommand(comment); // Delete Comment
        }
        else if (result.Equals(AppResources.Report))
        {
            await GoToReportView(comment); // Report Comment
        }
    }

    /// <summary>
    /// Returns early on null, on a non-comment argument, or while another operation holds
    /// IsLoading. The finally block clears IsLoading even if DeleteComment throws.
    /// </summary>
    private async Task InitDeleteCommentCommand(object e)
    {
        if (e == null || IsLoading || !(e is StoryComments))
        {
            return;
        }

        try
        {
            var commentsItem = (StoryComments)e;
            IsLoading = true;
            await DeleteComment(commentsItem);
        }
        finally
        {
            IsLoading = false;
            await Task.FromResult(true);
        }
    }

    /// <summary>
    /// For the user's own comment, this switches the row into inline edit mode through
    /// UpdateComment. For anyone else's comment, it opens the report view instead.
    /// </summary>
    private async Task InitEditCommentCommand(object e)
    {
        if (e == null || IsLoading)
        {
            return;
        }

        if (e is StoryComments selectModel)
        {
            try
            {
                if (IsSelfComment(selectModel))
                {
                    // If the comment is yours
                    IsLoading = true;
                    await UpdateComment(selectModel);
                }
                else
                {
                    IsLoading = true;
                    await GoToReportView(selectModel);
                }
            }
            finally
            {
                IsLoading = false;
                await Task.FromResult(true);
            }
        }
    }

    /// <summary>
    /// Passes the object under the name of its runtime type as the key, for example "StoryComments"
    /// for a comment or "StoryItem" for the post. The report view can then tell which kind of item
    /// it received.
    /// </summary>
    private async Task GoToReportView(object selectModel)
    {
        var keyValuePair = new Dictionary<string, object> { { selectModel.GetType().Name, selectModel } };
        await GoToAsync("ReportView", keyValuePair);
    }

    /// <summary>
    /// Compares the comment author's Id with the GbwUserId of the current user from memberService.
    /// </summary>
    private bool IsSelfComment(StoryComments comment)
    {
        return comment.Author.Id == memberService.GetUserDetails().GbwUserId;
    }

    /// <summary>
    /// Same ownership test for the post itself; InitMoreCommand uses it to choose between the
    /// own-post menu and the other-post menu.
    /// </summary>
    private bool IsSelfPost()
    {
        return Post.Author.Id == memberService.GetUserDetails().GbwUserId;
    }

    public string PrevText => "<";

    public string NextText => ">";

    private string _commentsCount = "";
    /// <summary>
    /// Label text such as "4 comments", rebuilt by SetLikesAndCommentsCount.
    /// </summary>
    public string CommentsCount
    {
        get => _commentsCount;
        set => SetProperty(ref _commentsCount, value);
    }

    private string _likesCount = "";
    public string LikesCount
    {
        get => _likesCount;
        set => SetProperty(ref _likesCount, value);
    }

    /// <summary>
    /// Reset to 0 by SetupViews whenever the post has more than one media item.
    /// </summary>
    private int _selectedCarouselPosition;

    public int SelectedCarouselPosition
    {
        get => _selectedCarouselPosition;
        set => SetProperty(ref _selectedCarouselPosition, value);
    }

    private ObservableCollection<MediaList> _postMediaList = new ObservableCollection<MediaList>();

    public ObservableCollection<MediaList> PostMediaList
    {
        get => _postMediaList;
        set => SetProperty(ref _postMediaList, value);
    }

    /// <summary>
    /// Starts with an empty MediaList, so ShowImages can read MediaList.Count before any post has
    /// been loaded.
    /// </summary>
    private StoryItem _post = new StoryItem() { MediaList = new ObservableCollection<MediaList>() };

    public StoryItem Post
    {
        get => _post;
        set => SetProperty(ref _post, value);
    }

    /// <summary>
    /// Input for a new comment; the constructor attaches an IsNotNullOrEmptyRule, which
    /// ValidateInput evaluates.
    /// </summary>
    private ValidatableObject<string> _comment;

    public ValidatableObject<string> Comment
    {
        get => _comment;
        set => SetProperty(ref _comment, value);
    }

    private Color _commentsImageColore = AppColors.Primary500Color;

    public Color CommentsImageColor
    {
        get => _commentsImageColore;
        set => SetProperty(ref _commentsImageColore, value);
    }

    private ObservableCollection<StoryComments> _commentsList;

    public ObservableCollection<StoryComments> CommentsList
    {
        get => _commentsList;
        set => SetProperty(ref _commentsList, value);
    }

    private string _pageTitle = "";
    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }

    /// <summary>
    /// Set by ReloadData to the URL of the first media item whose image is used for sizing.
    /// </summary>
    private string _sizeDummyUrl = "";
    public string SizeDummyUrl
    {
        get => _sizeDummyUrl;
        set => SetProperty(ref _sizeDummyUrl, value);
    }

    private string _postCommentsCount = "";

    public string PostCommentsCount
    {
        get => _postCommentsCount;
        set => SetProperty(ref _postCommentsCount, value);
    }

    private string _placeholderText = "";

    public string PlaceholderText
    {
        get => _placeholderText;
        set => SetProperty(ref _placeholderText, value);
    }

    private string _postLikesCount = "";

    public string PostLikesCount
    {
        get => _postLikesCount;
        set => SetProperty(ref _postLikesCount, value);
    }

    private bool _showControls = false;

    public bool ShowControls
    {
        get => _showControls;
        // The extra notifications are needed because IsIndicatorsVisible, AllowedToCommentLike,
        // TextAvailable and HasTags compute their values from _showControls. Without these
        // notifications, bindings would keep the false values read before loading finished.
        set
        {
            SetProperty(ref _showControls, value);
            OnPropertyChanged(nameof(IsIndicatorsVisible));
            OnPropertyChanged(nameof(AllowedToCommentLike));
            OnPropertyChanged(nameof(TextAvailable));
            OnPropertyChanged(nameof(HasTags));
            OnPropertyChanged(nameof(ShowImages));
        }
    }

    /// <summary>
    /// True when the post has at least one media item. Unlike the neighbouring flags, it is not
    /// gated by ShowControls.
    /// </summary>
    public bool ShowImages
    {
        get
        {
            if (Post.MediaList.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    private bool _isIndicatorsVisible = false;

    /// <summary>
    /// Holds the value set by SetupViews but reads false until ShowControls becomes true.
    /// </summary>
    public bool IsIndicatorsVisible
    {
        get
        {
            if (!_showControls)
            {
                return false;
            }
            return _isIndicatorsVisible;
        }
        set => SetProperty(ref _isIndicatorsVisible, value);
    }

    /// <summary>
    /// Mirrors Post.AllowedToCommentLike once controls are shown.
    /// </summary>
    public bool AllowedToCommentLike
    {
        get
        {
            if (!_showControls)
            {
                return false;
            }
            return Post.AllowedToCommentLike;
        }
    }

    public bool HasTags
    {
        get
        {
            if (!_showControls)
            {
                return false;
            }
            return Post.HasTags;
        }
    }

    private bool _textAvailable = false;

    /// <summary>
    /// Set by ReloadData when the post has non-empty text; reads false until ShowControls is true.
    /// </summary>
    public bool TextAvailable
    {
        get
        {
            if (!_showControls)
            {
                return false;
            }
            return _textAvailable;
        }
        set => SetProperty(ref _textAvailable, value);
    }

    private bool _isUserPost = false;

    public bool IsUserPost
    {
        get => _isUserPost;
        set => SetProperty(ref _isUserPost, value);
    }

    private bool _isMediaAvailable = false;

    public bool IsMediaAvailable
    {
        get => _isMediaAvailable;
        set => SetProperty(ref _isMediaAvailable, value);
    }

    /// <summary>
    /// Cache filled by GetLikes. The same list instance is handed to StoryFeedLikeView under the
    /// key "List".
    /// </summary>
    private readonly List<StoryLikes> _storyLikesData;

    /// <summary>
    /// Local copy of Post.LikedByMe; it is flipped only after a like or unlike call succeeds.
    /// </summary>
    private bool _isPostLiked;
    private bool _areThereComments;

    /// <summary>
    /// Row height used to size the comment list, for example 4 comments give 4 * 95 = 380.
    /// DeleteComment multiplies by the literal 95, which equals this value.
    /// </summary>
    public int RowHeight = 95;
    private bool _saveCommentEnable;

    private Color _likesImageColor = AppColors.Primary500Color;

    private Color _saveCommentBkgColor = AppColors.Gray700Color;

    private readonly IClubAppStory _clubAppStory;
    private readonly ISettingsService _settingsService;
    private readonly IMemberService memberService;
    private readonly IImageService _imageService;
    /// <summary>
    /// Set when the screen is opened with a bare StoryId. While it is true, no
    /// StoryFeedBackToStoryViewMessage is sent after like or comment changes.
    /// </summary>
    private bool _fromNotifications = false;

    public Color LikesImageColor
    {
        get => _likesImageColor;
        set => SetProperty(ref _likesImageColor, value);
    }

    /// <summary>
    /// Setting the flag also switches the save button background between the primary and gray
    /// colors.
    /// </summary>
    public bool SaveCommentEnable
    {
        get => _saveCommentEnable;
        set
        {
            SetProperty(ref _saveCommentEnable, value);
            if (value)
            {
                SaveCommentBkgColor = AppColors.Primary500Color;
            }
            else
            {
                SaveCommentBkgColor = AppColors.Gray700Color;
            }
        }
    }

    public Color SaveCommentBkgColor
    {
        get => _saveCommentBkgColor;
        set => SetProperty(ref _saveCommentBkgColor, value);
    }

    private double _commentListViewHeight;
    public double CommentListViewHeight
    {
        get => _commentListViewHeight;
        set => SetProperty(ref _commentListViewHeight, value);
    }

    private double _imageHeightRequest;

    public double ImageHeightRequest
    {
        get => _imageHeightRequest;
        set => SetProperty(ref _imageHeightRequest, value);
    }    
    
    private double _imageWidthRequest;

    public double ImageWidthRequest
    {
        get => _imageWidthRequest;
        set => SetProperty(ref _imageWidthRequest, value);
    }

    /// <summary>
    /// Starts one day in the past, so the first add-comment tap always passes the 2-second check.
    /// </summary>
    private DateTime _lastClickTime = DateTime.Now.AddDays(-1);

    public StoryFeedCommentViewModel(IClubAppStory clubAppStory, ISettingsService settingsService,
        IMemberService memberService, IImageService imageService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        // The screen stays in loading state until ApplyQueryAttributes finishes loading the post.
        IsLoading = true;
        ShowNavbarBackButton = true;
        _clubAppStory = clubAppStory;
        _settingsService = settingsService;
        _imageService = imageService;
        this.memberService = memberService;

        _comment = new ValidatableObject<string>();
        _comment.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Empty" });
        _storyLikesData = new List<StoryLikes>();

        // Creates the list that AddCommentsToView later clears and fills, so those calls have a
        // collection to work on.
        if (_commentsList == null)
        {
            _commentsList = new ObservableCollection<StoryComments>();
        }


        PlaceholderText = AppResources.Write_A_Comment;
        // The handler reloads using the story id carried in the message. An id of -1 skips the
        // fetch and only rebuilds the views from the current Post.
        WeakReferenceMessenger.Default.Register<StoryFeedCommentRefreshPostMessage>(this,
            async (r, m) => { await ReloadData(m.Value); });
    }

    /// <summary>
    /// ShowImages has no backing field, so its change is raised again each time the page appears.
    /// </summary>
    public override void OnAppearing()
    {
        OnPropertyChanged(nameof(ShowImages));
        base.OnAppearing();
    }

    /// <summary>
    /// Runs the comment rules, and the save button is enabled only when no errors remain. For
    /// example, an empty comment fails the not-empty rule, which leaves SaveCommentEnable false
    /// with the gray background.
    /// </summary>
    public override bool ValidateInput()
    {
        Comment.Validate();

        if (Comment.Errors.Count > 0)
        {
            SaveCommentEnable = false;
        }
        else
        {
            SaveCommentEnable = true;
        }

        return SaveCommentEnable;
    }

    /// <summary>
    /// Works in this order: media flags, then comments, then likes, then count labels, then liked
    /// state. Carousel indicators are shown only for two or more media items; with none,
    /// IsIndicatorsVisible is left as it was. The method always returns true.
    /// </summary>
    private async Task<bool> SetupViews()
    {
        IsMediaAvailable = false;
        if (Post.MediaList != null && Post.MediaList.Count > 0)
        {
            IsMediaAvailable = true;

            if (Post.MediaList.Count > 1)
            {
                IsIndicatorsVisible = true;
                SelectedCarouselPosition = 0;
            }
            else
            {
                IsIndicatorsVisible = false;
            }
        }

        IsUserPost = true;

        await AddCommentsToView();
        await GetLikes();

        SetLikesAndCommentsCount();

        CheckIsLiked();

        PageTitle = $"{AppResources.Posts_By} {Post.AuthorName}";

        return true;
    }

    /// <summary>
    /// Fetches the comments for the current post and replaces the bound list. On failure or an
    /// empty result the list stays empty, but the count is still updated, to 0.
    /// </summary>
    private async Task AddCommentsToView()
    {
        var result = await _clubAppStory.GetComments(Post.StoryId.ToString());
        CommentsList.Clear();

        if (result.WasSuccessful && result.Model != null && result.Model.Count > 0)
        {
            // The height is computed from the fetched count before items are added, for example 3
            // comments give 285.
            CommentListViewHeight = result.Model.Count * RowHeight;
            // The fetched order is reversed before display, so rows appear in the opposite order
            // to the server response.
            result.Model.Reverse();
            foreach (var item in result.Model)
            {
                item.MenuItemActionText = IsSelfComment(item) ? AppResources.Delete : AppResources.Report;
                CommentsList.Add(item);
            }
        }

        UpdateCommentsCount(CommentsList.Count);
    }

    /// <summary>
    /// Replaces the cached likes only when the call succeeds; otherwise the previous list is kept.
    /// </summary>
    private async Task GetLikes()
    {
        var resultLikes = await _clubAppStory.GetLikes(Post.StoryId.ToString());

        if (resultLikes != null && resultLikes.WasSuccessful && resultLikes.Model != null)
        {
            _storyLikesData.Clear();

            foreach (var item in resultLikes.Model)
            {
                _storyLikesData.Add(item);
            }
        }
    }

    /// <summary>
    /// Writes the count back into the shared Post, notifies the feed unless opened from a
    /// notification, and then refreshes the comment icon color and the label texts.
    /// </summary>
    private void UpdateCommentsCount(int count)
    {
        Post.Comments = count;

        if (!_fromNotifications)
        {
            var message =
                new GarriTix.Messages.StoryFeedBackToStoryViewMessage(Post);

            WeakReferenceMessenger.Default.Send(message);
        }


        if (count > 0)
        {
            _areThereComments = true;
        }
        else
        {
            _areThereComments = false;
        }

        SetLikesAndCommentsCount();
    }

    /// <summary>
    /// Discards the draft and returns the row to the "commentpost" story type. Removing the item
    /// and reinserting it at the same index makes the collection raise change events, so the row is
    /// rebuilt for the restored type.
    /// </summary>
    private async Task InitCancelEditCommand(object e)
    {
        if (e == null)
        {
            return;
        }

        var commentsItem = (StoryComments)e;
        var index = CommentsList.IndexOf(commentsItem);

        commentsItem.UpdatedText = string.Empty;
        commentsItem.StoryType = "commentpost";
        CommentsList.RemoveAt(index);
        CommentsList.Insert(index, commentsItem);
        await Task.FromResult(true);
    }

    /// <summary>
    /// Saves an inline edit only when the draft has non-whitespace text. On success the draft
    /// becomes the comment text and the row returns to "commentpost". On failure the row stays in
    /// edit mode with its draft.
    /// </summary>
    private async Task InitEditCommand(object e)
    {
        if (e == null)
        {
            return;
        }

        var commentsItem = (StoryComments)e;
        var index = CommentsList.IndexOf(commentsItem);

        if (!string.IsNullOrEmpty(commentsItem.UpdatedText) && !string.IsNullOrWhiteSpace(commentsItem.UpdatedText))
        {
            var result = await _clubAppStory.UpdateComment($"{commentsItem.StoryId}", $"{commentsItem.ParentPostId}",
                commentsItem.UpdatedText);

            if (result.WasSuccessful)
            {
                commentsItem.Text = commentsItem.UpdatedText;
                commentsItem.UpdatedText = string.Empty;
                commentsItem.StoryType = "commentpost";
                // Assigning to the index raises a replace notification, so the row is re-rendered
                // with the new text.
                CommentsList[index] = commentsItem;
            }
        }

        await Task.FromResult(true);
    }

    /// <summary>
    /// Ignores empty or whitespace-only input. After a successful add it clears the input and
    /// refetches the whole comment list, which also refreshes the counts. Exceptions are logged,
    /// and IsLoading is reset on both paths.
    /// </summary>
    private async Task InitAddCommentCommand(object e)
    {
        if (!string.IsNullOrEmpty(Comment.Value) && !string.IsNullOrWhiteSpace(Comment.Value))
        {
            try
            {
                IsLoading = true;
                // Taps less than 2000 ms after the previous one skip the server call. For example,
                // a tap 1.5 s after the last one is ignored, but it still moves _lastClickTime
                // forward.
                if ((DateTime.Now - _lastClickTime).TotalMilliseconds > 2000) // To prevent multiple clicks on this
                {
                    var result = await _clubAppStory.AddComment($"{Post.StoryId}", Comment.Value);
                    if (result.WasSuccessful)
                    {
                        Comment.Value = string.Empty;
                        await AddCommentsToView();
                    }
                }

                _lastClickTime = DateTime.Now;
                IsLoading = false;
            }
            catch (Exception ex)
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("Info", "Error when Adding a comment in StoryFeedComment view");
                LogService.ReportError(ex,
                    parameters);
                IsLoading = false;
            }
        }
    }

    /// <summary>
    /// Seeds the draft with the current text and switches the row's story type to
    /// "editcommentpost". Reassigning it at its index makes the row re-render in edit form.
    /// </summary>
    private async Task UpdateComment(StoryComments selectModel)
    {
        var index = CommentsList.IndexOf(selectModel);
        selectModel.UpdatedText = selectModel.Text;
        selectModel.StoryType = "editcommentpost";
        CommentsList[index] = selectModel;
        await Task.FromResult(true);
    }

    /// <summary>
    /// Asks for confirmation first. After a successful server delete, the comment is removed
    /// locally without a refetch, and the list height and counts are recomputed. A failed delete
    /// shows the server's error message.
    /// </summary>
    private async Task DeleteComment(StoryComments commentsItem)
    {
        var result = await DialogService.ConfirmAsync(AppResources.Remove_Child_Alert_Desc,
            AppResources.Delete_Comment, AppResources.Ok, AppResources.Cancel);

        if (result)
        {
            var objectResult = await _clubAppStory.RemoveComment($"{commentsItem.StoryId}",
                $"{commentsItem.ParentPostId}");

            if (objectResult.WasSuccessful)
            {
                CommentsList.Remove(commentsItem);
                CommentListViewHeight = CommentsList.Count * 95;
                UpdateCommentsCount(CommentsList.Count);
            }
            else
            {
                await DialogService.ShowAlertAsync(objectResult.ErrorMessage, AppResources.Delete_Post,
                    AppResources.Ok);
            }
        }
    }

    /// <summary>
    /// After confirmation and a successful delete, this sets the settings flag IsFilterApplied,
    /// shows a toast with duration 3, and navigates back. A failed delete shows the error text
    /// instead.
    /// </summary>
    private async Task DeletePost()
    {
        var action = await DialogService.ConfirmAsync(AppResources.Remove_Child_Alert_Desc,
            AppResources.Delete_Post, AppResources.Ok, AppResources.Cancel);

        if (action)
        {
            var result = await _clubAppStory.RemovePost($"{Post.StoryId}");

            if (result.WasSuccessful)
            {
                _settingsService.IsFilterApplied = true;
                DialogService.ShowToast(AppResources.Your_Post_Has_Been_Deleted, 3);
                await GoBack();
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.Delete_Post, AppResources.Ok);
            }
        }
    }

    /// <summary>
    /// Story ids of 0 or more are fetched from the server. When the fetch fails, the current Post
    /// is kept and the views are rebuilt from it.
    /// </summary>
    private async Task ReloadData(int StoryId)
    {
        if (StoryId > -1)
        {
            var result = await _clubAppStory.StoryPost(StoryId.ToString());
            if (result != null)
            {
                if (result.WasSuccessful && result.Model != null)
                {
                    Post = result.Model;
                    PostMediaList = _post.MediaList;
                }
            }
        }

        if (Post != null)
        {
            await SetupViews();


            if (!string.IsNullOrEmpty(Post.Text))
            {
                TextAvailable = true;
            }
            else
            {
                TextAvailable = false;
            }

            // Sizes the image area from the first media item's aspect ratio. The width is the
            // screen pixel width minus 32, divided by density. The height is the full pixel width
            // divided by density and by the ratio. For example, a 1080 px wide screen at density 3
            // with a 1200x800 image gives a ratio of 1.5, a width of about 349.3 and a height of
            // 240.
            if (Post.MediaList.Count > 0)
            {
                string url = Post.MediaList[0].ImageUrl;
                using (ImageDownloader fileHelper = new ImageDownloader())
                {
                    if (url != null)
                    {
                        SizeDummyUrl = url;
                        var imageStream = await fileHelper.DownloadImage(url);
                        // If the download returns no stream or decoding fails, the requested sizes
                        // keep their previous values.
                        SKBitmap bitmap = imageStream != null ? SKBitmap.Decode(imageStream) : null;
                        if (bitmap != null)
                        {
                        double ratio = (double)bitmap.Width / (double)bitmap.Height;
                        // Only the ratio is needed, so the decoded bitmap is disposed before the
                        // sizes are computed.
                        bitmap.Dispose();
                        ImageWidthRequest = (DeviceDisplay.MainDisplayInfo.Width - 32) / DeviceDisplay.MainDisplayInfo.Density;
                        ImageHeightRequest = (DeviceDisplay.MainDisplayInfo.Width) / DeviceDisplay.MainDisplayInfo.Density / ratio;
                        }
                    }
                }
            }

            // Set last, so the gated flags become visible only after all data and sizes are in
            // place.
            ShowControls = true;
        }
    }

    /// <summary>
    /// Refreshes the likes cache before opening the likes list, so the list view gets current data.
    /// </summary>
    private async Task InitShowLikesCommand(object e)
    {
        await GetLikes();
        await GoToAsync("StoryFeedLikeView", new Dictionary<string, object> { { "List", _storyLikesData } });
    }

    /// <summary>
    /// Toggles the like state, with IsLoading blocking overlapping taps. The new count is computed
    /// before the call but applied only on success. For example, 5 likes on a liked post become 4
    /// after a successful unlike. Failures show the server's error; exceptions are logged.
    /// </summary>
    private async Task InitLikesCommand(object e)
    {
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;
        try
        {
            Result<bool> result;
            int NewPostLikesCount;
            if (_isPostLiked)
            {
                result = await _clubAppStory.UnlikePost($"{Post.StoryId}");
                NewPostLikesCount = Post.Likes - 1;
            }
            else
            {
                result = await _clubAppStory.LikePost($"{Post.StoryId}");
                NewPostLikesCount = Post.Likes + 1;
            }


            if (result.WasSuccessful)
            {
                // Post.Likes and Post.LikedByMe are updated together with the local flag, so the
                // feed receives a consistent Post in the message below.
                _isPostLiked = !_isPostLiked;
                Post.Likes = NewPostLikesCount;
                Post.LikedByMe = _isPostLiked;

                if (!_fromNotifications)
                {
                    var message =
                        new GarriTix.Messages.StoryFeedBackToStoryViewMessage(Post);

                    WeakReferenceMessenger.Default.Send(message);
                }

                SetLikesImageSource();
                SetLikesAndCommentsCount();
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, string.Empty,
                    AppResources.Ok);
            }

            IsLoading = false;
        }
        catch (Exception ex)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Info", "Error when Like a Post in StoryFeedCommentView");
            LogService.ReportError(ex,
                parameters);
            IsLoading = false;
        }
    }

    /// <summary>
    /// Chooses the context menu by whether the current user authored the post.
    /// </summary>
    private void InitMoreCommand(object e)
    {
        if (IsSelfPost())
        {
            ShowContextMenuForOwnPost();
        }
        else
        {
            ShowContextMenuForFriendPost();
        }
    }
    
    /// <summary>
    /// Report is passed as the destructive button and Hide Post as the extra button. The method is
    /// async void, so the command does not await it.
    /// </summary>
    private async void ShowContextMenuForFriendPost()
    {
        string cancel = AppResources.Cancel;
        string hidePost = AppResources.Hide_Post;
        string report = AppResources.Report;

        var result = await DialogService.ShowActionSheetAsync("", cancel, report, "",
            hidePost);

        if (result.Equals(hidePost))
        {
            HidePost();
        }

        if (result.Equals(report))
        {
            await GoToReportView(Post);
        }
    }

    /// <summary>
    /// After hiding, the user can confirm with OK or choose Undo. Undo unhides using the Id
    /// returned by the hide call. OK sets IsFilterApplied and leaves the screen.
    /// </summary>
    private async void HidePost()
    {
        var hiddenPostResult = await _clubAppStory.HidePost($"{Post.StoryId}");
        if (hiddenPostResult.WasSuccessful && hiddenPostResult.Model != null)
        {
            var result = await DialogService.ConfirmAsync("",
                AppResources.Post_Hidden,
                AppResources.Ok, AppResources.Undo);
            if (!result)
            {
                await _clubAppStory.UnHidePost($"{hiddenPostResult.Model.Id}");
            }
            else
            {
                _settingsService.IsFilterApplied = true;
                await GoBack();
            }
        }
        else
        {
            await DialogService.ShowAlertAsync(hiddenPostResult.ErrorMessage, string.Empty,
                AppResources.Ok);
        }
    }

    /// <summary>
    /// Edit resolves StoryPostView from the service container and passes the current Post to its
    /// view model through ApplyQueryAttributes before showing it modally.
    /// </summary>
    private async void ShowContextMenuForOwnPost()
    {
        string cancel = AppResources.Cancel;
        string deletePost = AppResources.Delete_Post;
        string edit = AppResources.Edit;

        var result = await DialogService.ShowActionSheetAsync("", cancel, deletePost, "",
            edit);

        if (result.Equals(deletePost))
        {
            await DeletePost();
        }
        else if (result.Equals(edit))
        {
            var storyPostView = ServiceHelper.GetService<StoryPostView>();
            var model = storyPostView.BindingContext as StoryPostViewModel;
            model.ApplyQueryAttributes(new Dictionary<string, object> { { "StoryItem", Post } });
            await PushModal(storyPostView);
        }
    }

    /// <summary>
    /// Primary color when the post is liked by the user, gray otherwise.
    /// </summary>
    private void SetLikesImageSource()
    {
        if (_isPostLiked)
        {
            LikesImageColor = AppColors.Primary500Color;
        }
        else
        {
            LikesImageColor = AppColors.Gray400Color;
        }
    }

    private void SetCommentsImageSource()
    {
        if (_areThereComments)
        {
            CommentsImageColor = AppColors.Primary500Color;
        }
        else
        {
            CommentsImageColor = AppColors.Gray400Color;
        }
    }

    /// <summary>
    /// Syncs the local liked flag from the server's LikedByMe after a reload.
    /// </summary>
    private void CheckIsLiked()
    {
        _isPostLiked = Post.LikedByMe;
        SetLikesImageSource();
    }

    /// <summary>
    /// Builds the labels from Post. For example, 3 likes give "Like(3)", while 0 likes give the
    /// plain "Like" text. It also refreshes the comment icon color from _areThereComments.
    /// </summary>
    private void SetLikesAndCommentsCount()
    {
        LikesCount = $"{Post.Likes} {AppResources.People_Like.ToLower()}";
        CommentsCount = $"{Post.Comments} {AppResources.Comments.ToLower()}";
        if (Post.Likes > 0)
        {
            PostLikesCount = AppResources.Like + $"({Post.Likes})";
        }
        else
        {
            PostLikesCount = AppResources.Like;
        }

        if (Post.Comments > 0)
        {
            PostCommentsCount = AppResources.Comment + $"({Post.Comments})";
        }
        else
        {
            PostCommentsCount = AppResources.Comment;
        }

        SetCommentsImageSource();
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    /// <summary>
    /// Does nothing when the query is empty. A StoryItem key takes precedence over StoryId. If
    /// neither key is present, storyId stays -1 and ReloadData rebuilds from the current Post. The
    /// base implementation runs only after loading finishes.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            try
            {
                var storyId = -1;
                // A StoryItem or a StoryId with FromStory comes from the feed; a bare StoryId comes
                // from a notification and marks this screen as opened from notifications, which
                // turns off the feed sync messages.
                if (query.Any(x => x.Key == "StoryItem"))
                {
                    storyId = ((StoryItem)query["StoryItem"]).StoryId;
                }
                else if (query.Any(x => x.Key == "StoryId"))
                {
                    // This unbox needs a boxed int; any other value type throws, and the catch
                    // below handles it.
                    storyId = (int)query["StoryId"];
                    _fromNotifications = !query.ContainsKey("FromStory");
                }
                
                await ReloadData(storyId);
                IsLoading = false;
            }
            catch (Exception ex)
            {
                // Errors are logged and the loading state is cleared, leaving the screen with
                // whatever data was set before the failure.
                LogService.ReportError(ex, "Error in StoryFeedCommentViewModel InitializeAsync");
                IsLoading = false;
            }

            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    /// Unregisters the refresh message, so the messenger no longer calls ReloadData on this
    /// instance.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<StoryFeedCommentRefreshPostMessage>(this);
        base.CleanUp();
    }
}
