/*
 * View model for writing a new story post or editing an existing one: a text message, up to three
 * media slots (Thumb1–Thumb3) and a list of family members to tag. Picking flows through PickMedia
 * or TakePhoto, which leave the chosen file in the shared imageSource and mediaFile fields.
 * PopulateThumbnails then copies them into the slot named by FirstEmptySlot and stores a resized
 * base64 copy for upload. The three change flags (message, media, tagging) each re-run
 * UpdateCanPublishPost, which decides whether PublishPostAsync may send an AddPost or UpdatePost
 * request through IClubAppStory. For an edit, ApplyQueryAttributes must run before
 * OnAppearingAsync, because the tag list is built from the received StoryItem and then snapshotted
 * as the baseline for change detection.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp;
using EvriLia.Maui.Helpers;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Story;

public partial class StoryPostViewModel : BaseViewModel
{
    /// <summary>
    /// Sampling options handed to every TmSkiaSharpHelper.Resize call in this class, so preview and
    /// upload images are resampled the same way.
    /// </summary>
    private readonly SKSamplingOptions sKFilterQuality = SKSamplingOptions.Default;

    private readonly IClubAppStory clubAppStory;
    /// <summary>
    /// Server-side media ids that the user removed or replaced while editing. In update mode
    /// PublishPostAsync turns each id into a media entry with Status 1.
    /// </summary>
    private readonly List<string> deletedMedia;
    /// <summary>
    /// Longest allowed image side, read once in the constructor from the media helper for the
    /// story-post image type and passed to every resize.
    /// </summary>
    private readonly float maxRes;
    private readonly IMediaHelperService mediaHelperService;
    private readonly IMemberService memberService;

    [ObservableProperty]
    private Thumbnail addButton;

    /// <summary>
    /// Re-entry guard for AddPickedMedia, so a second tap while a pick is still in progress returns
    /// at once.
    /// </summary>
    private bool addingPickedMedia;
    private bool canPublish;
    /// <summary>
    /// Set when the user starts closing. PublishPostAsync checks it so it does not remove the modal
    /// page again after the close flow has already done so.
    /// </summary>
    private bool closePressed;

    /// <summary>
    /// Taggable members with their current IsTaggedForPost state. GetFamilyMembersAndTagsList fills
    /// it and leaves out the signed-in member's own profile.
    /// </summary>
    private ObservableCollection<TaggedItem> _familyMembers = [];

    /// <summary>
    /// Items the tag picker reports as selected. They are typed as object, and TagSelected casts
    /// each entry to TaggedItem.
    /// </summary>
    private ObservableCollection<object> _taggedFamilyMembers = [];

    /// <summary>
    /// One-based index of the slot that PopulateThumbnails writes into next. It is normally the
    /// lowest hidden slot, or 4 when all three are filled; SwapMedia points it at the slot being
    /// replaced instead.
    /// </summary>
    [ObservableProperty]
    private int firstEmptySlot = 1;

    [ObservableProperty]
    private bool fromShareStage;

    [ObservableProperty]
    private bool hasLoadedPhoto;

    /// <summary>
    /// imageSource and mediaFile are the hand-off between the pick methods and PopulateThumbnails.
    /// They are reset before every pick, so a cancelled pick leaves them null and nothing is
    /// placed.
    /// </summary>
    private ImageSource imageSource = null!;

    [ObservableProperty]
    private double keyboardHeight;

    private FileResult mediaFile = null!;
    /// <summary>
    /// Type of the most recently picked media. PopulateThumbnails copies it into the target slot.
    /// </summary>
    private MediaType mediaType = MediaType.Image;
    private bool messageWasChanged;
    /// <summary>
    /// Text the post had when the page opened: empty for a new post, the stored text when editing.
    /// MessageChanged compares against it.
    /// </summary>
    private string originalMessage = null!;
    /// <summary>
    /// Baseline tag states that CheckIfTagChangesHaveBeenMade compares against, position by
    /// position.
    /// </summary>
    private ObservableCollection<TaggedItem> originalFamilyMembers = [];
    private bool pickingMedia;

    [ObservableProperty]
    private string placeholderText = "";

    [ObservableProperty]
    private string postMessage;

    [ObservableProperty]
    private string sendButtonText;

    /// <summary>
    /// Post being edited. For a new post it stays a fresh StoryItem, so its Tags and StoryId keep
    /// their default values.
    /// </summary>
    private StoryItem storyItem = new();

    [ObservableProperty]
    private string tagButtonMessage = "";

    [ObservableProperty]
    private Thumbnail thumb1;

    [ObservableProperty]
    private Thumbnail thumb2;

    [ObservableProperty]
    private Thumbnail thumb3;

    /// <summary>
    /// True only after ApplyQueryAttributes receives a StoryItem. It selects UpdatePost instead of
    /// AddPost and changes which thumbnails are uploaded.
    /// </summary>
    private bool updateMode;

    public StoryPostViewModel(
        IClubAppStory clubAppStory,
        IMemberService memberService,
        IMediaHelperService mediaHelperService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(
            dialogService,
            analyticsService,
            internetConnectionHelper,
            logService,
            platformFunctions
        )
    {
        this.clubAppStory = clubAppStory;
        this.memberService = memberService;
        this.mediaHelperService = mediaHelperService;
        // Resolved once here, so every image added during this page's lifetime uses the same size
        // limit.
        maxRes = this.mediaHelperService.MaxImageWidthOrHeight(
            ImageToScaleType.StoryPost
        );

        // All three slots start hidden and the add tile starts visible, which makes slot 1 the
        // first empty slot for a new post.
        Thumb1 = new Thumbnail
        {
            Visible = false,
            ThumbnailType = ThumbnailType.Standard
        };
        Thumb2 = new Thumbnail
        {
            Visible = false,
            ThumbnailType = ThumbnailType.Standard
        };
        Thumb3 = new Thumbnail
        {
            Visible = false,
            ThumbnailType = ThumbnailType.Standard
        };
        AddButton = new Thumbnail
        {
            Visible = true,
            ThumbnailType = ThumbnailType.Add
        };
        FirstEmptySlot = 1;

        // The change-flag setters below each call UpdateCanPublishPost. With every flag false,
        // CanPublish stays false until the user changes something.
        SendButtonText = "";
        PostMessage = "";
        originalMessage = "";
        CanPublish = false;
        MessageWasChanged = false;
        MediaWasChanged = false;
        TaggingWasChanged = false;
        PlaceholderText = $"{AppResources.What_Happened_Today}?";
        deletedMedia = [];
        IsLoading = false;
        pickingMedia = false;
        addingPickedMedia = false;
        HasLoadedPhoto = false;
        SendButtonText = AppResources.Publish;
        // Label is cut to at most 43 characters so it fits the tag button.
        TagButtonMessage = StringExt.Truncate(AppResources.Tag_Family_Members, 43);
    }

    /// <summary>
    /// Each command getter builds a new Command on every read. This one picks media and places it
    /// in the first free slot.
    /// </summary>
    public ICommand AddMediaFromButtonCommand
    {
        get
        {
            return new Command(
                async void () =>
                {
                    await AddPickedMedia();
                }
            );
        }
    }

    /// <summary>
    /// The parameter is the slot number as a string ("1" to "3"); SwapMedia parses it with
    /// int.Parse.
    /// </summary>
    public ICommand SwapMediaFromButtonCommand
    {
        get
        {
            return new Command(async void (object e) => { await SwapMedia(e); });
        }
    }

    /// <summary>
    /// Expects the slot number as a string, "1" to "3". Any other value clears no slot but still
    /// marks media as changed.
    /// </summary>
    public ICommand RemoveMediaFromButtonCommand
    {
        get
        {
            return new Command(async void (object e) => { await RemoveMedia(e); });
        }
    }

    public ICommand FocusOnPostCommand
    {
        get
        {
            // Only broadcasts a FocusMessage; the command parameter is ignored.
            return new Command((object e) => FocusOnPost(e));
        }
    }

    public ICommand PublishPostCommand
    {
        get
        {
            return new Command(async void () => await PublishPostAsync());
        }
    }

    public ICommand TextChangeCommand
    {
        get
        {
            // Bound to text changes of the message editor so the message flag is recalculated on
            // every edit.
            return new Command(() => MessageChanged());
        }
    }

    public ICommand CloseCommand
    {
        get
        {
            return new Command(async void () => await CloseAsync());
        }
    }

    public ICommand TagSelectedCommand
    {
        get
        {
            // Runs when the tag picker's selection changes, syncing TaggedFamilyMembers back into
            // FamilyMembers.
            return new Command(() => TagSelected());
        }
    }

    public ObservableCollection<TaggedItem> FamilyMembers
    {
        get => _familyMembers;
        set => SetProperty(ref _familyMembers, value);
    }

    public ObservableCollection<object> TaggedFamilyMembers
    {
        get => _taggedFamilyMembers;
        // Only assigning a different collection instance raises a change notification; changing
        // the items of the current collection does not go through this setter.
        set
        {
            if (_taggedFamilyMembers != value)
            {
                SetProperty(ref _taggedFamilyMembers, value);
            }
        }
    }

    public bool CanPublish
    {
        get => canPublish;
        // Stores the value and asks the publish command to re-query CanExecute. The result of the
        // CanExecute call is discarded, and the final OnPropertyChanged raises the notification
        // again whether or not the value changed.
        set
        {
            _ = SetProperty(ref canPublish, value);
            _ = PublishPostCommand.CanExecute(value);
            ((Command)PublishPostCommand).ChangeCanExecute();
            OnPropertyChanged(nameof(CanPublish));
        }
    }

    public bool MessageWasChanged
    {
        get => messageWasChanged;
        // Each change flag re-evaluates CanPublish whenever it is set, even when the value is the
        // same.
        set
        {
            _ = SetProperty(ref messageWasChanged, value);
            UpdateCanPublishPost();
        }
    }

    private bool _mediaWasChanged;

    public bool MediaWasChanged
    {
        get => _mediaWasChanged;
        set
        {
            _ = SetProperty(ref _mediaWasChanged, value);
            UpdateCanPublishPost();
        }
    }

    private bool _taggingWasChanged;

    public bool TaggingWasChanged
    {
        get => _taggingWasChanged;
        set
        {
            _ = SetProperty(ref _taggingWasChanged, value);
            UpdateCanPublishPost();
        }
    }

    [JsonIgnore]
    public string PostUploadingText => AppResources.Uploading;

    /// <summary>
    /// Rebuilds every member's IsTaggedForPost from the picker selection, matching by Id. Clearing
    /// first means members removed from the selection end up untagged.
    /// </summary>
    private void TagSelected()
    {
        // Remove initial check marks
        foreach (TaggedItem familyMember in _familyMembers)
        {
            familyMember.IsTaggedForPost = false;
        }

        foreach (TaggedItem pickedFamilyMember in TaggedFamilyMembers)
        {
            foreach (TaggedItem familyMember in FamilyMembers)
            {
                if (pickedFamilyMember.Id == familyMember.Id)
                {
                    familyMember.IsTaggedForPost = true;
                }
            }
        }

        // Compares the result against the snapshot, so tagging and then untagging the same person
        // leaves TaggingWasChanged false.
        TaggingWasChanged = CheckIfTagChangesHaveBeenMade();
    }

    /// <summary>
    /// A tagging-only change counts only if slot 1 is hidden or the message has text. After that, a
    /// post without an image in slot 1 needs at least 3 characters. Example: message "Hi" with a
    /// tag change and no media gives true for the first expression, but ImageSource is null and 2
    /// &lt; 3, so CanPublish becomes false. IsLoading blocks publishing throughout.
    /// </summary>
    private void UpdateCanPublishPost()
    {
        CanPublish =
            (
                MediaWasChanged
                || messageWasChanged
                || (TaggingWasChanged && (!Thumb1.Visible || PostMessage.Length != 0))
            ) && !IsLoading;

        if (
            CanPublish
            && Thumb1.ImageSource == null
            && PostMessage.Length < 3
        )
        {
            CanPublish = false;
        }

        ((Command)PublishPostCommand).ChangeCanExecute();
    }

    /// <summary>
    /// Relies on FamilyMembers and originalFamilyMembers holding the same members in the same
    /// order; both snapshots are built from FamilyMembers itself. Any exception is reported and
    /// treated as no change.
    /// </summary>
    private bool CheckIfTagChangesHaveBeenMade()
    {
        try
        {
            for (int i = 0; i < FamilyMembers.Count; i++)
            {
                if (
                    FamilyMembers[i].IsTaggedForPost
                    != originalFamilyMembers[i].IsTaggedForPost
                )
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Dictionary<string, object> dInfo = new()
            {
                { "Info", "Error in CheckIfTagChangesHaveBeenMade StoryPostViewModal" }
            };
            LogService.ReportError(e, dInfo);
        }
        return false;
    }

    private void MessageChanged()
        => MessageWasChanged = originalMessage != PostMessage;

    /// <summary>
    /// With unsaved changes (CanPublish true) the user must confirm. The heading says "delete post"
    /// for a new post and "delete edits" for an edit. Only the Remove choice closes the page; any
    /// other answer clears closePressed again.
    /// </summary>
    private async Task CloseAsync()
    {
        closePressed = true;
        if (CanPublish == true)
        {
            string heading = !updateMode ? AppResources.Delete_Post : AppResources.Delete_Edits;

            string action = await DialogService.ShowActionSheetAsync(
                $"{heading}?", AppResources.Cancel, AppResources.Remove
                );

            if (action.Equals(AppResources.Remove))
            {
                await RemoveModalPageAsync();
            }
            else
            {
                closePressed = false;
            }
        }
        else
        {
            await RemoveModalPageAsync();
        }
    }

    /// <summary>
    /// Publishes a new post or updates an existing one, then tells the story feed to refresh. The
    /// guard is checked before the try so a second tap while a save is running, or a tap while
    /// publishing is disabled, does nothing.
    /// </summary>
    private async Task PublishPostAsync()
    {
        if (IsLoading || !CanPublish)
        {
            return;
        }
        try
        {
            using ProgressDialog progressDialog = (ProgressDialog)DialogService.GetProgress(AppResources.Saving);

            Dictionary<string, object> parametersAnalytics = [];
            bool includesFamilyMemberTagging = false;
            bool includesAnyMedia = false;
            bool successfulPost = false;

            // Empty text can only get here when slot 1 holds an image, because
            // UpdateCanPublishPost rejects text shorter than three characters otherwise. The empty
            // text is sent as a single space.
            if (PostMessage.Equals(""))
            {
                PostMessage = " ";
            }

            // Set after the progress dialog opens; from here on the guard at the top rejects
            // repeat taps until the finally block clears it.
            IsLoading = true;

            List<int> taggedMembers = [];
            List<StoryPostMedia> media = [];

            // Collects the ids of all members still ticked, in list order, and records whether any
            // tagging happened, for the analytics parameters.
            foreach (TaggedItem familyMember in _familyMembers)
            {
                if (familyMember.IsTaggedForPost == true)
                {
                    taggedMembers.Add(familyMember.Id);
                    includesFamilyMemberTagging = true;
                }
            }

            if (includesFamilyMemberTagging)
            {
                parametersAnalytics.Add("TagFamilyMember", "Yes");
            }

            List<Thumbnail> thumbnails = [];

            // In new-post mode every visible slot is uploaded. In update mode only slots without a
            // MediaFileId (newly added media) are sent; stored media stays unless it is listed in
            // deletedMedia. Example: editing a post with stored images in slots 1 and 2 and a new
            // image in slot 3 sends only slot 3.
            if (Thumb1.Visible == true)
            {
                if (Thumb1.MediaFileId == null || updateMode == false)
                {
                    includesAnyMedia = true;
                    thumbnails.Add(Thumb1);
                }
            }
            if (Thumb2.Visible == true)
            {
                if (Thumb2.MediaFileId == null || updateMode == false)
                {
                    includesAnyMedia = true;
                    thumbnails.Add(Thumb2);
                }
            }
            if (Thumb3.Visible == true)
            {
                if (Thumb3.MediaFileId == null || updateMode == false)
                {
                    includesAnyMedia = true;
                    thumbnails.Add(Thumb3);
                }
            }

            if (includesAnyMedia)
            {
                parametersAnalytics.Add("AddMedia", "Yes");
            }

            foreach (Thumbnail thumbnail in thumbnails)
            {
                // New media entries carry Status 0, while deletions added in update mode carry
                // Status 1. Only images with a base64 string get image data; other types send just
                // their MediaType.
                StoryPostMedia newMedia = new()
                {
                    MediaType = thumbnail.MediaType,
                    Status = 0,
                };
                if (thumbnail.MediaType == MediaType.Image && thumbnail.ImageStreamString != null)
                {
                    newMedia.Image = thumbnail.ImageStreamString;
                }
                media.Add(newMedia);
            }

            // Stays 0 when the user's details report no family id.
            int familyId = 0;
            if (memberService.GetUserDetails().FamilyDetails.FamilyId != 0)
            {
                familyId = memberService.GetUserDetails().FamilyDetails.FamilyId;
            }

            if (updateMode == false)
            {
                // A new post is dated today. The other numeric and string arguments are fixed at 0
                // and an empty string.
                Result<GenericResponse> result = await clubAppStory.AddPost(
                    PostMessage, taggedMembers,
                    DateTime.Today,
                    media,
                    0,
                    0,
                    "",
                    familyId
                );

                if (result.WasSuccessful)
                {
                    successfulPost = true;
                    if (parametersAnalytics.Count > 0)
                    {
                        AnalyticsService.LogEvent("StoryCreatePost", parametersAnalytics);
                    }
                    else
                    {
                        AnalyticsService.LogEvent("StoryCreatePost");
                    }

                    // Success shows a short toast; on failure the server's error message is shown
                    // and successfulPost stays false, so the page stays open.
                    DialogService.ShowToast(AppResources.Your_Post_Has_Now_Been_Published, 3);
                }
                else
                {
                    await DialogService.ShowAlertAsync(
                        result.ErrorMessage, null, AppResources.Ok
                    );
                }
            }
            else
            {
                // Removals are sent as part of the same media list, after any new uploads.
                foreach (string deleteId in deletedMedia)
                {
                    StoryPostMedia delDete = new()
                    {
                        MediaFileId = deleteId,
                        Status = 1
                    };
                    media.Add(delDete);
                }

                Result<GenericResponse> result = await clubAppStory.UpdatePost(
                    storyItem.StoryId.ToString(),
                    PostMessage,
                    taggedMembers,
                    DateTime.Today,
                    media,
                    0,
                    "",
                    familyId
                );

                if (result.WasSuccessful)
                {
                    successfulPost = true;
                    if (parametersAnalytics.Count > 0)
                    {
                        AnalyticsService.LogEvent("StoryUpdatePost", parametersAnalytics);
                    }
                    else
                    {
                        AnalyticsService.LogEvent("StoryUpdatePost");
                    }

                    DialogService.ShowToast(AppResources.Your_Post_Has_Now_Been_Updated, 3);
                }
                else
                {
                    await DialogService.ShowAlertAsync(
                        result.ErrorMessage, null, AppResources.Ok
                    );
                }
            }

            // Both refresh messages go out after every request, whether it succeeded or failed.
            WeakReferenceMessenger.Default.Send(new RefreshStoryViewMessage(true));

            if (storyItem != null)
            {
                // For a new post this sends the StoryId of the empty default StoryItem.
                WeakReferenceMessenger.Default.Send(new StoryFeedCommentRefreshPostMessage(storyItem.StoryId));
            }

            IsLoading = false;

            // When opened from a share flow, the window's root page is replaced with a new
            // AppShell instead of closing the modal. The method returns before the success check
            // below.
            if (FromShareStage)
            {
                if (Application.Current != null)
                {
                    Application.Current.Windows[0].Page = new AppShell();
                }
                FromShareStage = false;
                return;
            }

            // Removes the modal page only after a successful request, and only if the close flow
            // has not already removed it.
            if (!closePressed && successfulPost)
            {
                await RemoveModalPageAsync();
            }
        }
        catch (Exception)
        {
            IsLoading = false;
            await DialogService.ShowAlertAsync(
                AppResources.Something_Went_Wrong_Could_Not_Post
                , AppResources.Error, AppResources.Ok
            );
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Clears the hand-off fields, lets the user pick, then places the result. A cancelled pick
    /// leaves the fields null, so PopulateThumbnails makes no change. Focus is sent back to the
    /// message editor afterwards.
    /// </summary>
    private async Task AddPickedMedia()
    {
        if (addingPickedMedia)
        {
            return;
        }
        try
        {
            imageSource = null!;
            mediaFile = null!;

            addingPickedMedia = true;
            await PickMedia();
            await PopulateThumbnails();

            WeakReferenceMessenger.Default.Send(new FocusMessage(true));
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e.Message);
        }
        finally
        {
            addingPickedMedia = false;
        }
    }

    /// <summary>
    /// Places the picked media into slot FirstEmptySlot. For an image, the file is read once to
    /// build a codec, then reopened and resized to maxRes, and the resized stream is stored as
    /// base64 for upload. The preview uses imageSource. A slot value of 4 places nothing but still
    /// re-runs the publish check.
    /// </summary>
    private async Task PopulateThumbnails()
    {
        try
        {
            if (imageSource != null && mediaFile != null)
            {
                int freeSpot = FirstEmptySlot;
                switch (freeSpot)
                {
                    case 1:
                        Thumb1.ImageSource = imageSource;
                        Thumb1.MediaType = mediaType;//Adjusting if media type is video or image.

                        if (Thumb1.MediaType == MediaType.Image)
                        {
                            // The first stream is used only to build the codec and is closed
                            // before a second stream is opened for the resize.
                            Stream stream = await mediaFile.OpenReadAsync();
                            SKCodec codec = TmSkiaSharpHelper.CodecFromStream(stream);
                            stream.Close();
                            stream.Dispose();
                            stream = await mediaFile.OpenReadAsync();
                            Stream streamResize = TmSkiaSharpHelper.Resize(stream, sKFilterQuality, maxRes, codec, true, 90);
                            codec.Dispose();
                            Thumb1.ImageStreamString = await ConvertStreamToBase64(streamResize);
                        }
                        Thumb1.Visible = true;
                        break;
                    case 2:
                        Thumb2.ImageSource = imageSource;
                        Thumb2.MediaType = mediaType; //Adjusting if media type is video or image.

                        if (Thumb2.MediaType == MediaType.Image)
                        {
                            Stream stream = await mediaFile.OpenReadAsync();
                            SKCodec codec = TmSkiaSharpHelper.CodecFromStream(stream);
                            stream.Close();
                            stream.Dispose();
                            stream = await mediaFile.OpenReadAsync();
                            Stream streamResize = TmSkiaSharpHelper.Resize(stream, sKFilterQuality, maxRes, codec, true, 90);
                            codec.Dispose();
                            Thumb2.ImageStreamString = await ConvertStreamToBase64(streamResize);
                        }
                        Thumb2.Visible = true;
                        break;
                    case 3:
                        Thumb3.ImageSource = imageSource;
                        Thumb3.MediaType = mediaType;

                        if (Thumb3.MediaType == MediaType.Image)
                        {
                            Stream stream = await mediaFile.OpenReadAsync();
                            SKCodec codec = TmSkiaSharpHelper.CodecFromStream(stream);
                            stream.Close();
                            stream.Dispose();
                            stream = await mediaFile.OpenReadAsync();
                            Stream streamResize = TmSkiaSharpHelper.Resize(stream, sKFilterQuality, maxRes, codec, true, 90);
                            codec.Dispose();
                            Thumb3.ImageStreamString = await ConvertStreamToBase64(streamResize);
                        }
                        Thumb3.Visible = true;
                        break;
                    default:
                        break;
                }

                UpdateCanPublishPost();
                // Recomputed from visibility after placing. Example: slots 1 and 2 filled and slot
                // 3 just added gives 4, which hides the add tile.
                FirstEmptySlot = FindFirstEmptySlot();

                AddButton.Visible = FirstEmptySlot < 4;
            }
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e.Message);
        }
    }

    /// <summary>
    /// Points FirstEmptySlot at the tapped slot so PopulateThumbnails overwrites that slot even
    /// when a lower slot is empty. If a new file was chosen, the slot's stored media id moves to
    /// deletedMedia. A slot string that is not a number throws in int.Parse and is only logged.
    /// </summary>
    private async Task SwapMedia(object targetSlot)
    {
        if (targetSlot == null)
        {
            return;
        }
        try
        {
            imageSource = null!;
            mediaFile = null!;

            FirstEmptySlot = int.Parse((string)targetSlot);
            string destructionString = GetMediaType(FirstEmptySlot);
            // When the user chooses the remove option, PickMedia clears the slot through
            // RemoveMedia, and mediaFile stays null.
            await PickMedia(targetSlot, destructionString);

            if (mediaFile != null)
            {
                ResetMediaFileId(FirstEmptySlot);
            }

            await PopulateThumbnails();
            FirstEmptySlot = FindFirstEmptySlot();
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e.Message);
        }
    }

    /// <summary>
    /// Returns the remove-video label for a non-image slot and the remove-photo label for an image
    /// slot. Slot numbers outside 1 to 3 give an empty string.
    /// </summary>
    private string GetMediaType(int firstEmptySlot)
    {
        switch (firstEmptySlot)
        {
            case 1:
                return (Thumb1.MediaType != MediaType.Image) ? MediaAction.RemoveVideo : MediaAction.RemovePhoto;
            case 2:
                return (Thumb2.MediaType != MediaType.Image) ? MediaAction.RemoveVideo : MediaAction.RemovePhoto;
            case 3:
                return (Thumb3.MediaType != MediaType.Image) ? MediaAction.RemoveVideo : MediaAction.RemovePhoto;
            default:
                return "";
        }
    }

    /// <summary>
    /// Queues the slot's stored media id for deletion and clears it, so the new media in that slot
    /// is uploaded as a new file on update.
    /// </summary>
    private void ResetMediaFileId(int firstEmptySlot)
    {
        switch (firstEmptySlot)
        {
            case 1:
                if (Thumb1.MediaFileId != null)
                {
                    deletedMedia.Add(Thumb1.MediaFileId);
                }
                Thumb1.MediaFileId = null;
                break;
            case 2:
                if (Thumb2.MediaFileId != null)
                {
                    deletedMedia.Add(Thumb2.MediaFileId);
                }
                Thumb2.MediaFileId = null;
                break;
            case 3:
                if (Thumb3.MediaFileId != null)
                {
                    deletedMedia.Add(Thumb3.MediaFileId);
                }
                Thumb3.MediaFileId = null;
                break;
            default:
                break;
        }
    }

    private void FocusOnPost(object obj)
    {
        WeakReferenceMessenger.Default.Send(new FocusMessage(true));
    }

    /// <summary>
    /// Empties the slot and resets its MediaType to Image, so the slot looks like one that was
    /// never filled. A stored media id is queued for deletion. MediaWasChanged is set for any
    /// non-null argument.
    /// </summary>
    private async Task RemoveMedia(object e)
    {
        if (e != null)
        {
            if (e is string eString)
            {
                switch (eString)
                {
                    case "1":
                        Thumb1.ImageSource = null;
                        Thumb1.ImageStreamString = null;
                        Thumb1.VideoPathString = null;
                        Thumb1.Visible = false;
                        Thumb1.MediaType = MediaType.Image;
                        if (Thumb1.MediaFileId != null)
                        {
                            deletedMedia.Add(Thumb1.MediaFileId);
                        }
                        Thumb1.MediaFileId = null;
                        break;
                    case "2":
                        Thumb2.ImageSource = null;
                        Thumb2.ImageStreamString = null;
                        Thumb2.VideoPathString = null;
                        Thumb2.Visible = false;
                        Thumb2.MediaType = MediaType.Image;
                        if (Thumb2.MediaFileId != null)
                        {
                            deletedMedia.Add(Thumb2.MediaFileId);
                        }
                        Thumb2.MediaFileId = null;
                        break;
                    case "3":
                        Thumb3.ImageSource = null;
                        Thumb3.ImageStreamString = null;
                        Thumb3.VideoPathString = null;
                        Thumb3.Visible = false;
                        Thumb3.MediaType = MediaType.Image;
                        if (Thumb3.MediaFileId != null)
                        {
                            deletedMedia.Add(Thumb3.MediaFileId);
                        }
                        Thumb3.MediaFileId = null;
                        break;
                    default:
                        break;
                }
            }

            MediaWasChanged = true;
            FirstEmptySlot = FindFirstEmptySlot();

            AddButton.Visible = FirstEmptySlot < 4;

            await Task.FromResult(true);
        }
    }

    /// <summary>
    /// Returns the lowest hidden slot, or 4 when all are visible. Example: slots 1 and 3 filled
    /// gives 2, so the next added media fills the gap.
    /// </summary>
    private int FindFirstEmptySlot()
    {
        if (!Thumb1.Visible)
        {
            return 1;
        }

        if (!Thumb2.Visible)
        {
            return 2;
        }

        if (!Thumb3.Visible)
        {
            return 3;
        }

        return 4;
    }

    /// <summary>
    /// Builds the taggable list from the user's Tags, leaving out the user's own profile id.
    /// Members already tagged on the edited post (from storyItem.Tags) start ticked. A user with no
    /// tags ends up with an empty list and an empty snapshot.
    /// </summary>
    private async Task<bool> GetFamilyMembersAndTagsList()
    {
        bool result = false;

        // Cleared first, so a repeated OnAppearingAsync does not add duplicate entries.
        FamilyMembers.Clear();

        try
        {
            if (memberService.GetUserDetails().Tags.Count > 0)
            {
                var allFamilyMembersInFamily = memberService.GetUserDetails().Tags;

                List<int> tagsOnCurrentPostById = [];
                foreach (var originatingTags in storyItem.Tags)
                {
                    tagsOnCurrentPostById.Add(originatingTags.FamilyMemberProfileId);
                }

                foreach (var allFamilyMember in allFamilyMembersInFamily)
                {
                    if (allFamilyMember.Id != memberService.GetUserDetails().FamilyMemberProfileId)
                    {
                        _familyMembers.Add(new TaggedItem
                        {
                            Id = allFamilyMember.Id,
                            ProfileImageUrl = allFamilyMember.ProfileImageUrl,
                            Title = allFamilyMember.Title,
                            IsTaggedForPost = tagsOnCurrentPostById.Contains(allFamilyMember.Id)
                        });
                    }
                }
            }
            // The baseline is built from a Clone of each item, which is then kept as the
            // comparison for tag changes. Errors are reported, and the list keeps whatever was
            // added before the failure.
            var originalList = FamilyMembers.Select(item => (TaggedItem)item.Clone()).ToList();
            originalFamilyMembers = new ObservableCollection<TaggedItem>(originalList);
            await Task.FromResult(true);
        }
        catch (Exception e)
        {
            Dictionary<string, object> dInfo = new() { { "Info", "Error in StoryPostViewModel.GetFamilyMembersAndTagsList" } };
            LogService.ReportError(e, dInfo);
        }
        return result;
    }

    /// <summary>
    /// The camera call runs on the main thread. When a photo is returned, a preview source is made
    /// from its stream and the media change flag is set.
    /// </summary>
    private async Task TakePhoto()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            mediaFile = await mediaHelperService.TakePhoto(DialogService);
        });

        if (mediaFile != null)
        {
            var stream = await mediaFile.OpenReadAsync();
            imageSource = ImageSource.FromStream(() => stream);
            HasLoadedPhoto = true;
            MediaWasChanged = true;
        }
    }

    /// <summary>
    /// Shows the media action sheet; when a slot is given, it also offers the remove option. A pick
    /// is resized for the preview, and the flags are set on the main thread. If no photo comes
    /// back, the method goes back through GoBack and leaves mediaFile null.
    /// </summary>
    private async Task PickMedia(
        object? targetSlot = null!, string destructionString = "")
    {
        // Stops a second action sheet from opening while one is already showing; the flag is
        // cleared in finally on every path.
        if (pickingMedia == true)
        {
            return;
        }

        try
        {
            pickingMedia = true;

            string action;

            if (targetSlot != null)
            {
                action = await DialogService.ShowActionSheetAsync(MediaAction.AddMedia, MediaAction.Cancel, null, MediaAction.PickPhoto, MediaAction.RemovePhoto);
            }
            else
            {
                action = await DialogService.ShowActionSheetAsync(MediaAction.AddMedia, MediaAction.Cancel, null, MediaAction.PickPhoto);
            }

            if (action == MediaAction.RemovePhoto && targetSlot != null)
            {
                await RemoveMedia(targetSlot);
            }

            if (action == MediaAction.TakePhoto)
            {
                await TakePhoto();
                mediaType = MediaType.Image; //Adjusting if media type is video or image.
            }

            if (action == MediaAction.PickPhoto)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    mediaFile = await mediaHelperService.PickPhoto(DialogService);
                });
                if (mediaFile == null)
                {
                    await GoBack();
                    return;
                }

                Stream stream = await mediaFile.OpenReadAsync();
                SKCodec codec = TmSkiaSharpHelper.CodecFromStream(stream);
                stream.Close();
                stream.Dispose();
                stream = await mediaFile.OpenReadAsync();
                Stream streamResize = TmSkiaSharpHelper.Resize(stream, sKFilterQuality, maxRes, codec, true, 90);

                imageSource = ImageSource.FromStream(() => streamResize);
                mediaType = MediaType.Image; //Adjusting if media type is video or image.

                // Posted to the main thread because these setters raise bound property changes and
                // re-run UpdateCanPublishPost.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    HasLoadedPhoto = true;
                    MediaWasChanged = true;
                });
            }
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e.Message);
        }
        finally
        {
            pickingMedia = false;
        }
    }

    /// <summary>
    /// Reads the whole stream into a buffer sized by its Length and returns base64 split into
    /// lines, as Base64FormattingOptions.InsertLineBreaks does. A null or unreadable stream gives
    /// an empty string. The stream is disposed by the await using.
    /// </summary>
    private async Task<string> ConvertStreamToBase64(Stream stream)
    {
        if (stream == null || !stream.CanRead)
        {
            return "";
        }

        await using Stream streamToConvert = stream;
        byte[] bytes = new byte[stream.Length];
        await stream.ReadExactlyAsync(bytes, 0, (int)stream.Length);
        return Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
    }

    /// <summary>
    /// Takes a fresh baseline from the list just loaded, then fills TaggedFamilyMembers with the
    /// members already ticked, so the picker opens with the post's existing tags selected.
    /// </summary>
    private void HandleTags()
    {
        var newList = FamilyMembers.Select(item => (TaggedItem)item.Clone()).ToList();
        originalFamilyMembers = [.. newList];
        List<TaggedItem> allItemsChecked = [];

        foreach (var family in FamilyMembers)
        {
            if (family.IsTaggedForPost)
            {
                allItemsChecked.Add(family);
            }
        }
        // Assigning a new instance is what makes the TaggedFamilyMembers setter raise its change
        // notification.
        TaggedFamilyMembers = new ObservableCollection<object>(allItemsChecked);
    }

    /// <summary>
    /// Drops this view model's UpdateTaggedFriendsMessage registration before the base cleanup
    /// runs.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<UpdateTaggedFriendsMessage>(this);
        base.CleanUp();
    }

    /// <summary>
    /// The tag list must be loaded before HandleTags runs, because HandleTags snapshots and selects
    /// from FamilyMembers.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        await GetFamilyMembersAndTagsList();
        HandleTags();

        await base.OnAppearingAsync();
    }

    /// <summary>
    /// Acts only when a StoryItem is passed, which switches the page into edit mode. Up to three
    /// media entries fill the slots in order: images use MediaUrl, other types use
    /// MediaThumbnailUrl. Entries after the third are not shown.
    /// </summary>
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            if (query.Any(x => x.Key == nameof(StoryItem)))
            {
                storyItem = query[nameof(StoryItem)] as StoryItem;
                int count = storyItem.MediaList.Count;
                if (count > 0)
                {
                    Thumb1.MediaType = (MediaType)storyItem.MediaList[0].MediaType;
                    if (Thumb1.MediaType == MediaType.Image)
                    {
                        Thumb1.ImageSource = storyItem.MediaList[0].MediaUrl;
                    }
                    else
                    {
                        Thumb1.ImageSource = storyItem.MediaList[0].MediaThumbnailUrl;
                    }

                    Thumb1.Visible = true;
                    Thumb1.MediaFileId = storyItem.MediaList[0].MediaFileId;
                }
                if (count > 1)
                {
                    Thumb2.MediaType = (MediaType)storyItem.MediaList[1].MediaType;
                    if (Thumb2.MediaType == MediaType.Image)
                    {
                        Thumb2.ImageSource = storyItem.MediaList[1].MediaUrl;
                    }
                    else
                    {
                        Thumb2.ImageSource = storyItem.MediaList[1].MediaThumbnailUrl;
                    }

                    Thumb2.Visible = true;
                    Thumb2.MediaFileId = storyItem.MediaList[1].MediaFileId;
                }
                if (count > 2)
                {
                    Thumb3.MediaType = (MediaType)storyItem.MediaList[2].MediaType;
                    if (Thumb3.MediaType == MediaType.Image)
                    {
                        Thumb3.ImageSource = storyItem.MediaList[2].MediaUrl;
                    }
                    else
                    {
                        Thumb3.ImageSource = storyItem.MediaList[2].MediaThumbnailUrl;
                    }

                    Thumb3.Visible = true;
                    Thumb3.MediaFileId = storyItem.MediaList[2].MediaFileId;
                }

                // With all three slots filled from the post this gives 4, and the add tile is
                // hidden.
                FirstEmptySlot = FindFirstEmptySlot();
                AddButton.Visible = FirstEmptySlot < 4;

                //If it is an Edit, we need to change the button to "Update" and not "Publish"
                SendButtonText = AppResources.Update;

                // The message and its baseline are set to the same text, so the page opens with
                // MessageWasChanged false and publishing disabled until something changes.
                PostMessage = storyItem.Text;
                originalMessage = storyItem.Text;
                MessageWasChanged = false;
                updateMode = true;

                // The base implementation is called only when a StoryItem was passed.
                base.ApplyQueryAttributes(query);
            }
        }
    }

    /// <summary>
    /// Copies the rest of the input stream into memory and returns the bytes. The input stream is
    /// not disposed here.
    /// </summary>
    public static byte[] ReadFully(Stream input)
    {
        using MemoryStream ms = new();
        input.CopyTo(ms);
        return ms.ToArray();
    }
}
