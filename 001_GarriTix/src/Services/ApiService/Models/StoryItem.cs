/*
 * Models the feed API's story data and derives the display values that bindings read from it.
 * StoryItem holds the deserialized fields and computes labels, colours, estimated heights and text
 * lines from them. Its backed setters raise PropertyChanged both for themselves and for the
 * computed properties that read them. A poll tap goes through PollItemTappedCommand: the tapped
 * Label's text marks the matching Option as selected, and then the story is broadcast with
 * WeakReferenceMessenger. MediaList tracks a video's publish and mute state, and the remaining
 * classes are request, response and child shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Views;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Text.Json.Serialization;
using CommunityToolkit.Maui.Views;

namespace GarriTix.Services.ApiService.Models;
#nullable enable
/// <summary>
/// Most members are auto-properties filled by deserialization. Computed getters have no change
/// notification of their own, so they refresh only when a backed setter below names them in
/// OnPropertyChanged.
/// </summary>
public class StoryItem : ObservableObject
{
    public string CursorId { get; set; } = "";
    public string StoryType { get; set; } = "";
    public int StoryId { get; set; }
    public DateTime CreateDate { get; set; }
    public string CreateDateLabel { get; set; } = "";
    public DateTime? Date { get; set; }
    public string Published { get; set; } = "";
    public int PostType { get; set; }
    public string Title { get; set; } = "";
    /// <summary>
    /// Starts empty, so HasTags and TagsText can read Count without a null check.
    /// </summary>
    private ObservableCollection<Tags> _tags = new();
    public MileStone MileStone { get; set; } = new();
    public string ImageUrl { get; set; } = "";
    public Child Child { get; set; } = new();
    public string VideoUrl { get; set; } = "";
    public string Intro { get; set; } = "";
    public string TargetUrl { get; set; } = "";
    public string ButtonText { get; set; } = "";
    private ObservableCollection<MediaList> _mediaList = new();

    private int _selectedMediaIndex;
    private int _likes;
    private bool _likedByMe;
    private ObservableCollection<Child> _childList = new();
    public ChildStageType Stage { get; set; }
    public int Period { get; set; }
    public StoryComments StoryComments { get; set; } = new();
    /// <summary>
    /// A null assignment keeps the previous collection, but TagsText and HasTags are still
    /// notified. Adding items to the existing collection does not notify them, because only the
    /// property setter raises these events.
    /// </summary>
    public ObservableCollection<Tags> Tags
    {
        get => _tags;
        set
        {
            if (value != null)
            {
                SetProperty(ref _tags, value);
            }
            OnPropertyChanged(nameof(TagsText));
            OnPropertyChanged(nameof(HasTags));
        }
    }

    /// <summary>
    /// Ignores null the same way as Tags, then refreshes FirstMedia so a binding picks up the new
    /// first item.
    /// </summary>
    public ObservableCollection<MediaList> MediaList
    {
        get => _mediaList;
        set
        {
            if (value != null)
            {
                SetProperty(ref _mediaList, value);
            }
            OnPropertyChanged(nameof(FirstMedia));
        }
    }
    private string _text = "";
    /// <summary>
    /// Returns a new empty MediaList when there is no media, so bindings always get an object to
    /// read.
    /// </summary>
    public MediaList FirstMedia
    {
        get
        {
            if (_mediaList != null && _mediaList.Count > 0)
            {
                return _mediaList[0];
            }
            return new MediaList();
        }
    }

    /// <summary>
    /// Callers must keep SelectedMediaIndex between 0 and MediaList.Count - 1, because the index is
    /// used as given whenever the list is non-empty.
    /// </summary>
    public MediaList SelectedMedia => _mediaList.Count > 0 ? _mediaList[SelectedMediaIndex] : new MediaList();


    /// <summary>
    /// Notifies SelectedMedia so the bound media follows an index change.
    /// </summary>
    public int SelectedMediaIndex
    {
        get => _selectedMediaIndex;
        set
        {
            SetProperty(ref _selectedMediaIndex, value);
            OnPropertyChanged(nameof(SelectedMedia));
        }
    }


    /// <summary>
    /// The value is passed through the StripTagsRegex extension before it is stored. HasText and
    /// TextLines are re-notified because both are derived from Text.
    /// </summary>
    public string Text
    {
        get => _text;
        set
        {
            SetProperty(ref _text, value.StripTagsRegex());
            OnPropertyChanged(nameof(HasText));
            OnPropertyChanged(nameof(TextLines));
        }
    }

    public int Comments { get; set; }
    /// <summary>
    /// Refreshes the LikesCount label along with the count.
    /// </summary>
    public int Likes
    {
        get => _likes;
        set
        {
            SetProperty(ref _likes, value);
            OnPropertyChanged(nameof(LikesCount));
        }
    }

    public bool Answered { get; set; }

    public int CorrectAnswer { get; set; }

    public bool AllowedToCommentLike { get; set; }

    /// <summary>
    /// LikedByMe drives both the like icon colour and the like label, so both are notified.
    /// </summary>
    public bool LikedByMe
    {
        get => _likedByMe;
        set
        {
            SetProperty(ref _likedByMe, value);
            Task.Delay(100);
            OnPropertyChanged(nameof(LikesImageColor));
            OnPropertyChanged(nameof(LikesCount));
        }
    }

    /// <summary>
    /// Margins are recomputed on the newly assigned list. Children added to it later keep whatever
    /// margin they had.
    /// </summary>
    public ObservableCollection<Child> ChildList
    {
        get => _childList;
        set
        {
            SetProperty(ref _childList, value);
            SetChildImageMargins();
        }
    }

    /// <summary>
    /// For listicles this counts the Text segments split on "\r\n": "a\r\nb\r\nc" gives 3, and an
    /// empty Text still gives 1 because Split returns one empty element. Other story types return
    /// 0.
    /// </summary>
    public int OptionsCount
    {
        get
        {
            if (StoryType == "snackable_listicle")
            {
                string[] stringSeparators = new string[] { "\r\n" };
                return Text.Split(stringSeparators, StringSplitOptions.None).Count();
            }
            return 0;
        }
    }

    /// <summary>
    /// Estimates the tags line height at 20 units per 40 characters of TagsText plus With, using
    /// float division. 85 characters gives ceil(2.125) = 3 rows, which is 60. Anything under 40
    /// characters, including 0 when there are no tags, gives 20.
    /// </summary>
    public float CalculatedTagsHeight
    {
        get
        {
            int TextCount = TagsText.Length;
            TextCount += With.Length;
            float textLenght = 40;
            float hightBlock = 20;
            if (TextCount < textLenght)
                return hightBlock;
            else
                return (float)(Math.Ceiling(TextCount / textLenght)) * hightBlock;
        }
    }

    /// <summary>
    /// Did-you-know and stage-change cards use 30 units per 25 characters of Text: 60 characters
    /// gives ceil(2.4) = 3 rows, which is 90. Poll results reserve 75 per answered option, and
    /// every other type gets 30.
    /// </summary>
    public float CalculatedTitleHeight
    {
        get
        {
            if (StoryType == "snackable_did_you_know" || StoryType == "child_stage_change_card")
            {
                int textCount = Text.Length;
                float textLength = 25;
                float heightBlock = 30;
                if (textCount < textLength)
                    return heightBlock;
                return (float)(Math.Ceiling(textCount / textLength)) * heightBlock;
            }
            if (StoryType == "snackable_poll_result")
            {
                return 75f * AnsweredOptions.Count;
            }
            return 30;
        }
    }

    /// <summary>
    /// Each story type has its own characters-per-row and row height. For a userpost, 70 characters
    /// gives ceil(70/35) = 2 rows, which is 52. Userposts and poll results return 0 for empty Text.
    /// Tip, did-you-know and stage cards return at least one row, listicles use 40 per "\r\n" line,
    /// and any other type gets 20.
    /// </summary>
    public float CalculatedTextHeight
    {
        get
        {
            if (StoryType == "snackable_tip_of_week" || StoryType == "snackable_did_you_know" || StoryType == "child_stage_change_card")
            {
                int textCount = Text.Length;
                float textLength = 35;
                float heightBlock = 20;
                if (textCount < textLength)
                    return heightBlock;
                return (float)(Math.Ceiling(textCount / textLength)) * heightBlock;
            }
            if (StoryType == "userpost" || StoryType == "user_post_no_image")
            {
                int textCount = Text.Length;
                float textLength = 35;
                float heightBlock = 26;
                if (textCount == 0)
                    return 0;
                if (textCount < textLength)
                    return heightBlock;
                return (float)(Math.Ceiling(textCount / textLength)) * heightBlock;
            }
            if (StoryType == "snackable_poll_result")
            {
                int textCount = Text.Length;
                float textLength = 30;
                float heightBlock = 30;
                if (textCount == 0)
                    return 0;
                if (textCount < textLength)
                    return heightBlock;
                return (float)(Math.Ceiling(textCount / textLength)) * heightBlock;
            }
            if (StoryType == "snackable_listicle")
            {
                string[] stringSeparators = new string[] { "\r\n" };
                var lines = Text.Split(stringSeparators, StringSplitOptions.None);
                float lineHeight = 40;
                return lines.Count() * lineHeight;
            }
            return 20;
        }
    }

    /// <summary>
    /// With two or more children, every image gets a left margin of -16. A single child gets a top
    /// margin of 16 instead. A null or empty list changes nothing, because the null-conditional
    /// Count comparisons are false.
    /// </summary>
    private void SetChildImageMargins()
    {
        if (ChildList?.Count > 1)
        {
            foreach (var child in ChildList)
            {
                child.ChildImageMargin = new Thickness(-16, 0, 0, 0);
            }
            return;
        }
        if (ChildList?.Count == 1)
        {
            ChildList[0].ChildImageMargin = new Thickness(0, 16, 0, 0);
        }
    }

    /// <summary>
    /// Each read builds a new collection, so adding to or removing from it does not change Options.
    /// The Option objects themselves are shared, though, so IsSelected changes show on both.
    /// </summary>
    public ObservableCollection<Option> CustomOptions
    {
        get
        {
            return GetOptions();
        }
    }

    private ObservableCollection<Option> GetOptions()
    {
        ObservableCollection<Option> LstOptions = new ObservableCollection<Option>();
        foreach (var item in Options)
        {
            LstOptions.Add(item);
        }
        return LstOptions;
    }

    /// <summary>
    /// Copies Statistics.Options and flags the entry at YourAnswer; for example, with YourAnswer 2
    /// and three options, the third is flagged. The flag is set on the shared Option object, so it
    /// also stays on Statistics.Options. An index at or beyond Count flags nothing.
    /// </summary>
    public List<Option> AnsweredOptions
    {
        get
        {
            List<Option> custom = new List<Option>();
            custom.AddRange(Statistics.Options);
            if (Statistics.YourAnswer < Statistics.Options.Count)
            {
                custom[Statistics.YourAnswer].IsYourAnswer = true;
            }
            return custom;
        }
    }

    public int SelectedCarouselPosition
    {
        get => _selectedCarouselPosition;
        set
        {
            SetProperty(ref _selectedCarouselPosition, value);
        }
    }

    /// <summary>
    /// Used only for video_campaign stories. It builds a YouTube thumbnail URL from the video id in
    /// an embed or watch link; for example, ".../watch?v=abc" has no "/embed/", so the second
    /// branch takes "abc" up to the end. A link with neither "/embed/" nor "?" gives a negative
    /// Substring length. The resulting exception is logged through ILogService and null is
    /// returned.
    /// </summary>
    public string ImageSource
    {
        get
        {
            if (StoryType == "video_campaign" && VideoUrl != null)
            {
                try
                {
                    // Reads the id between "/embed/" and the first "?" (or the end of an embed link
                    // when there is none); e.g. ".../embed/abc?x=1"
                    // yields "abc". If "/embed/" is absent, IndexOf gives -1, so the start becomes
                    // 6 and the id is replaced by the watch-URL branch below.
                    int startIndex = VideoUrl.IndexOf("/embed/") + 7;
                    int endIndex = VideoUrl.IndexOf("?") < 0 && VideoUrl.Contains("/embed/") ? VideoUrl.Length : VideoUrl.IndexOf("?");
                    var imageID = VideoUrl.Substring(startIndex, endIndex - startIndex);

                    if (!VideoUrl.Contains("/embed/"))
                    {
                        startIndex = VideoUrl.IndexOf("watch?v=") + 8;
                        endIndex = VideoUrl.Length;
                        imageID = VideoUrl.Substring(startIndex, endIndex - startIndex);
                    }

                    //image URL = https://img.youtube.com/vi/<video-youtube-id>/maxresdefault.jpg", 
                    return "https://img.youtube.com/vi/" + imageID + "/maxresdefault.jpg";
                }
                catch (Exception e)
                {
                    ServiceHelper.GetService<ILogService>().ReportError(e, "get ImageSource for campaign post : failed");
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The icon uses the primary colour once there is at least one comment, and gray otherwise.
    /// </summary>
    public Microsoft.Maui.Graphics.Color CommentsImageColor
    {
        get
        {
            if (Comments > 0)
            {
                return AppColors.Primary500Color;
            }
            return AppColors.Gray400Color;
        }
    }

    public Microsoft.Maui.Graphics.Color LikesImageColor
    {
        get
        {
            if (LikedByMe)
            {
                return AppColors.Primary500Color;
            }
            return AppColors.Gray400Color;

        }
    }
    /// <summary>
    /// Page indicators show only for userpost and articlepost stories with more than one media
    /// item.
    /// </summary>
    public bool IsIndicatorsVisible
    {
        get
        {
            switch (StoryType)
            {
                case "userpost":
                    return MediaList.Count > 1;
                case "articlepost":
                    return MediaList.Count > 1;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// A label supplied by the server wins. Otherwise CreateDate is shown with the "g" pattern
    /// (short date, short time). If DefaultThreadCurrentCulture is unset, that culture is null and
    /// ToString falls back to the current culture.
    /// </summary>
    public string CreatePostDate
    {
        get
        {
            if (!string.IsNullOrEmpty(CreateDateLabel)) return CreateDateLabel;

            var Culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            return CreateDate.ToString("g", Culture);
        }
    }

    /// <summary>
    /// For "links" stories the count is always shown, including "0 …". Other types show "Like (3)"
    /// only when the count is positive, and just the Like text at 0.
    /// </summary>
    public string LikesCount
    {
        get
        {
            if (StoryType == "links")
            {
                return $"{Likes} {AppResources.People_Like}";
            }
            else
            {
                if (Likes > 0)
                {
                    return $"{AppResources.Like} ({Likes})";
                }
                return AppResources.Like;
            }
        }
    }

    public bool HasTags
    {
        get { return Tags.Count > 0; }
    }

    /// <summary>
    /// A Text consisting of a single space counts as empty.
    /// </summary>
    public bool HasText
    {
        get
        {
            return Text.Length > 0 && Text != " ";
        }
    }

    /// <summary>
    /// Same rules as LikesCount. Here the non-links form has no space before the parenthesis, for
    /// example "Comment(2)".
    /// </summary>
    public string CommentsCount
    {
        get
        {
            if (StoryType == "links")
            {
                return $"{Comments} {AppResources.Comments}";
            }
            else
            {
                if (Comments > 0)
                {
                    return $"{AppResources.Comment}({Comments})";
                }
                return AppResources.Comment;
            }
        }
    }

    /// <summary>
    /// Joins tag names with ", ", for example "x, y". This happens only when IsUserPostWithTags
    /// holds; every other story gives an empty string.
    /// </summary>
    public string TagsText
    {
        get
        {
            string strTags = string.Empty;
            bool IsUserPostWithImageTags = IsUserPostWithTags();
            if (IsUserPostWithImageTags)
            {
                string[] itemNames = new string[Tags.Count];
                int index = 0;
                foreach (var item in Tags)
                {
                    itemNames[index] = item.Name;
                    index++;
                }
                strTags = string.Join(", ", itemNames);
            }
            return strTags;
        }
    }
    /// <summary>
    /// TagsText and With share this test, so both are empty or both are non-empty together. A null
    /// StoryType gives false.
    /// </summary>
    private bool IsUserPostWithTags()
    {
        bool IsUserPostWithImageTags = false;
        if (StoryType == null)
            return IsUserPostWithImageTags;
        if (StoryType.Equals("userpost") || StoryType.Equals("user_post_no_image"))
        {
            if (Tags != null && Tags.Count > 0)
                IsUserPostWithImageTags = true;
        }
        return IsUserPostWithImageTags;
    }

    /// <summary>
    /// Returns a lower-cased, space-padded connector from AppResources.With. It is counted into
    /// CalculatedTagsHeight together with TagsText.
    /// </summary>
    public string With
    {
        get
        {
            string strWith = string.Empty;
            bool IsUserPostWithImageTags = IsUserPostWithTags();
            if (IsUserPostWithImageTags)
            {
                strWith = " " + AppResources.With.ToLower() + " ";
            }
            return strWith;
        }
    }

    /// <summary>
    /// A new Command is created on each read. Its parameter must be a Label, because the handler
    /// casts it directly.
    /// </summary>
    public ICommand PollItemTappedCommand => new Command<object>(async (e) =>
    {
        await InitPollOptionCommand(e);
    });

    /// <summary>
    /// The selection is updated before the message is sent, so recipients of
    /// StoryPollOptionSelectedMessage already see the new IsSelected values on this story's
    /// Options.
    /// </summary>
    private async Task InitPollOptionCommand(object e)
    {
        var control = (Label)e;
        var text = control.Text;
        UpdateSelectedOption(text);
        WeakReferenceMessenger.Default.Send(new StoryPollOptionSelectedMessage(this));
        await Task.FromResult(true);
    }

    /// <summary>
    /// An option with text is selected exactly when its text equals the tapped text (ordinal,
    /// case-sensitive), so options with duplicate texts are selected together. When the tapped text
    /// is empty, options with empty text are selected. Options with empty text keep their previous
    /// state when a non-empty text is tapped.
    /// </summary>
    private void UpdateSelectedOption(string Text)
    {
        if (Options != null)
        {
            foreach (var option in Options)
            {
                if (!string.IsNullOrEmpty(option.Text))
                {
                    option.IsSelected = option.Text.Equals(Text);
                }
                if (string.IsNullOrEmpty(Text))
                {
                    if (string.IsNullOrEmpty(option.Text))
                    {
                        option.IsSelected = true;
                    }
                }
            }
        }
    }

    public string AuthorImageUrl => Author.ImageUrl;

    /// <summary>
    /// Upper-cases the first letter of each part of the name and joins them with one space.
    /// </summary>
    public string AuthorName => Author.Firstname.TextCaseConverter(CommunityToolkit.Maui.Converters.TextCaseType.FirstUpper) + " " + Author.Lastname.TextCaseConverter(CommunityToolkit.Maui.Converters.TextCaseType.FirstUpper);
    public Author Author { get; set; } = new();
    public ObservableCollection<StoryItem> ArticleList { get; set; } = new();
    public ObservableCollection<StoryItem> OfferList { get; set; } = new();
    public string Category { get; set; } = "";
    public List<Option> Options { get; set; } = new();
    public Statistics Statistics { get; set; } = new();

    [JsonIgnore]
    private int _selectedCarouselPosition;
    /// <summary>
    /// True as soon as any media item has MediaType 1. A null or empty list gives false.
    /// </summary>
    public bool HasVideo
    {
        get
        {
            if (MediaList == null)
                return false;
            if (MediaList.Count < 1)
                return false;

            foreach (MediaList Media in MediaList)
            {
                if (Media.IsVideo)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Produces one PickerItem per "\r\n"-separated line. The Text setter notifies this property,
    /// so bound lists rebuild whenever Text is assigned.
    /// </summary>
    public ObservableCollection<PickerItem> TextLines
    {
        get
        {
            string[] stringSeparators = new string[] { "\r\n" };
            var result = Text.Split(stringSeparators, StringSplitOptions.None);
            var CustomTextLines = new ObservableCollection<PickerItem>();
            foreach (var line in result)
            {
                CustomTextLines.Add(new PickerItem { ItemTitle = line });

            }
            return new ObservableCollection<PickerItem>(CustomTextLines);
        }
    }

    #region Campaign
    /// <summary>
    /// The campaign Intro takes precedence, and Text is used only when Intro is null or empty.
    /// </summary>
    public string CampaignText
    {
        get
        {
            if (!string.IsNullOrEmpty(Intro))
                return Intro;
            return Text;
        }
    }

    /// <summary>
    /// Falls back to the localized Read_More text when the server sends no button text.
    /// </summary>
    public string CampaignButtonText
    {
        get
        {
            if (!string.IsNullOrEmpty(ButtonText))
                return ButtonText;
            return AppResources.Read_More;
        }
    }
    #endregion
}

/// <summary>
/// Holds a user's profile and relationship flags together with their posts. Request ids are
/// nullable and absent when there is no request.
/// </summary>
public class UserPostResponse : ObservableObject
{
    public bool IsFriend { get; set; }
    public bool IsFamily { get; set; }
    public bool IsFriendRequestSent { get; set; }
    public bool IsFriendRequestReceived { get; set; }
    public bool IsPartnerRequestSent { get; set; }
    public bool IsPartnerRequestReceived { get; set; }
    public int? FriendRequestId { get; set; }
    public int? PartnerRequestId { get; set; }
    public string FamilyPictureUri { get; set; } = "";
    public List<UserPost> UserPosts { get; set; } = new();
    public string PostAccessLevel { get; set; } = "";
    public int UserId { get; set; }
    public string FirstName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
}
public class UserPost : StoryItem
{
    public int PostId { get; set; }
}
/// <summary>
/// Vote_percentage is a fraction. 0.456 becomes 46 and "46%", and because Math.Round rounds halves
/// to even by default, 0.125 gives 12.
/// </summary>
public class Option : ObservableObject
{
    public int Id { get; set; }
    public string Text { get; set; } = "";
    public double Vote_percentage { get; set; }
    /// <summary>
    /// Excluded from JSON. It is UI selection state set by UpdateSelectedOption and is notified so
    /// option visuals update.
    /// </summary>
    [JsonIgnore]
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            SetProperty(ref isSelected, value);
        }
    }
    private bool isSelected;
    public int ResultPercentage => (int)Math.Round(Vote_percentage * 100);
    public string ResultPercentageText => ((int)Math.Round(Vote_percentage * 100)).ToString() + "%";
    public bool IsAnswered { get; set; }
    public bool IsYourAnswer { get; set; }
    /// <summary>
    /// Highlights the option flagged by AnsweredOptions.
    /// </summary>
    public Microsoft.Maui.Graphics.Color FrameColor
    {
        get
        {
            if (IsYourAnswer)
                return AppColors.Primary500Color;
            return AppColors.Gray300Color;
        }
    }
    public Microsoft.Maui.Graphics.Color TextColor
    {
        get
        {
            if (IsYourAnswer)
                return AppColors.BlackColor;
            return AppColors.BlackColor;
        }
    }
}

/// <summary>
/// YourAnswer is an index into Options, and it is also read as a true/false answer where 1 means
/// true.
/// </summary>
public class Statistics
{
    public List<Option> Options { get; set; } = new();
    public int YourAnswer { get; set; } = 0;
    public string YourAnswerText { get; set; } = "";
    /// <summary>
    /// Any value other than 1, including 0, is shown as the False text.
    /// </summary>
    [JsonIgnore]
    public string YourAnswerString
    {
        get
        {
            string StringAnswer = AppResources.False;
            if (YourAnswer == 1)
            {
                StringAnswer = AppResources.True;
            }
            return AppResources.Your_Answer + ": " + StringAnswer;
        }
    }

    /// <summary>
    /// For answers 0 or 1 this uses the matching option's text when Options is long enough; for
    /// example, YourAnswer 1 with a single option falls back. All other cases return the server's
    /// YourAnswerText.
    /// </summary>
    [JsonIgnore]
    public string YourAnswerTextCalculated
    {
        get
        {
            if (YourAnswer == 0 || YourAnswer == 1)
            {
                if (Options != null)
                    if (Options.Count > YourAnswer)
                        if (Options.Count > 0)
                            return Options[YourAnswer].Text;
            }
            return YourAnswerText;
        }
    }
    public string AnswerText { get; set; } = "";
}

/// <summary>
/// One media entry of a story. MediaType 1 marks a video, and IsPublished is tri-state, where null
/// means no publish state was given.
/// </summary>
public class MediaList : ObservableObject
{
    private string mediaUrl = "";
    public int MediaType { get; set; }
    public string MediaThumbnailUrl { get; set; }
    public string MediaThumbnailOriginalUrl { get; set; }
    public string Bearer { get; set; }
    private string mediaFileId;
    public string MediaFileId
    {
        get { return mediaFileId; }
        set
        {
            SetProperty(ref mediaFileId, value);
        }
    }
    private string mediaOriginalUrl;
    public string MediaOriginalUrl
    {
        get { return mediaOriginalUrl; }
        set
        {
            SetProperty(ref mediaOriginalUrl, value);
        }
    }

    /// <summary>
    /// Toggling IsMuted also swaps MuteImageSource in its setter.
    /// </summary>
    public ICommand MuteCommand => new Command(() =>
    {
        IsMuted = !IsMuted;
    });


    [JsonIgnore]
    public string VideoProcessingText => AppResources.Video_Processing.ToUpper();

    /// <summary>
    /// A video shows its thumbnail URL, and any other media shows MediaUrl itself.
    /// </summary>
    [JsonIgnore]
    public string ImageUrl
    {
        get
        {
            if (IsVideo)
            {
                return MediaThumbnailUrl;
            }
            return MediaUrl;
        }
    }

    private bool? isPublished;
    /// <summary>
    /// Convert.ToBoolean turns a null value into false, so only an explicit true clears
    /// IsPublishedButNotReloaded. All three dependent flags read IsPublished and are re-notified.
    /// </summary>
    public bool? IsPublished
    {
        get { return isPublished; }
        set
        {
            SetProperty(ref isPublished, value);
            if (Convert.ToBoolean(value))
                IsPublishedButNotReloaded = false;
            OnPropertyChanged(nameof(IsBeingPublished));
            OnPropertyChanged(nameof(ShowMute));
            OnPropertyChanged(nameof(DisplayVideoButtonAndroid));
        }
    }

    [JsonIgnore]
    private bool isPublishedButNotReloaded;
    /// <summary>
    /// Setting this to true hides the "being published" state while IsPublished is still false.
    /// </summary>
    public bool IsPublishedButNotReloaded
    {
        get { return isPublishedButNotReloaded; }
        set
        {
            SetProperty(ref isPublishedButNotReloaded, value);
            OnPropertyChanged(nameof(IsBeingPublished));
        }
    }

    /// <summary>
    /// True only when IsPublished is explicitly true; null and false both hide the mute control.
    /// </summary>
    [JsonIgnore]
    public bool ShowMute
    {
        get
        {
            if (IsPublished != null)
            {
                if (Convert.ToBoolean(IsPublished))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True only when IsPublished is explicitly false and IsPublishedButNotReloaded is false. A
    /// null IsPublished never counts as being published.
    /// </summary>
    [JsonIgnore]
    public bool IsBeingPublished
    {
        get
        {
            if (IsPublished != null)
            {
                if (IsPublished == false && !IsPublishedButNotReloaded)
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Starts muted, which matches the initial sound_off image below.
    /// </summary>
    private bool isMuted = true;

    [JsonIgnore]
    public bool IsMuted
    {
        get { return isMuted; }
        set
        {
            SetProperty(ref isMuted, value);
            if (value)
            {
                MuteImageSource = "sound_off.png";
            }
            else
            {
                MuteImageSource = "sound_on.png";
            }
        }
    }

    private string muteImageSource = "sound_off.png";
    [JsonIgnore]
    public string MuteImageSource
    {
        get { return muteImageSource; }
        set
        {
            SetProperty(ref muteImageSource, value);
        }
    }

    public string MediaUrl
    {
        get { return mediaUrl; }
        set
        {
            SetProperty(ref mediaUrl, value);
        }
    }

    [JsonIgnore]
    public bool IsVideo
    {
        get
        {
            if (MediaType == 1)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Requires both a video MediaType and an IsPublished value of true.
    /// </summary>
    [JsonIgnore]
    public bool DisplayVideoButtonAndroid
    {
        get
        {
            if (IsVideo)
            {
                if (Convert.ToBoolean(IsPublished))
                    return true;
            }
            return false;
        }
    }

    [JsonIgnore]
    public bool IsNotVideo
    {
        get
        {
            if (MediaType == 1)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Write-only trigger. Any assignment, whatever its value, re-raises MediaUrl and ImageUrl so
    /// bound images reload.
    /// </summary>
    [JsonIgnore]
    public bool ViewedInDetail
    {
        set
        {
            OnPropertyChanged(nameof(MediaUrl));
            OnPropertyChanged(nameof(ImageUrl));
        }
    }
}
public class Tags : ObservableObject
{
    private int familyMemberProfileId;
    public int FamilyMemberProfileId
    {
        get { return familyMemberProfileId; }
        set
        {
            SetProperty(ref familyMemberProfileId, value);
        }
    }

    private string name = "";
    public string Name
    {
        get { return name; }
        set
        {
            SetProperty(ref name, value);
        }
    }
}
public class Author
{
    public int Id { get; set; }
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string ImageUrl { get; set; } = "";

}
/// <summary>
/// ChildImageMargin is not part of the data itself; StoryItem.SetChildImageMargins assigns it when
/// ChildList is set.
/// </summary>
public class Child
{
    public int Id { get; set; }
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string Image { get; set; } = "";
    public Thickness ChildImageMargin { get; set; }
    public string Stage { get; set; } = "";
    public int Period { get; set; }
}

public class MileStone : ObservableObject
{
    public string Title { get; set; } = "";
    public string Icon { get; set; } = "";
    private string _photoBookTitle = "";
    public string PhotoBookTitle { get => _photoBookTitle; set => SetProperty(ref _photoBookTitle, value); }
}

public class StoryLikes : ObservableObject
{
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    private string _profileImageUrl = "";

    /// <summary>
    /// Joins the names with one space even when one of them is empty.
    /// </summary>
    public string FullName
    {
        get
        {
            return Firstname + " " + Lastname;
        }
    }
    public int? GbwUserId { get; set; }
    public string ProfileImageUrl
    {
        get => _profileImageUrl;
        set => SetProperty(ref _profileImageUrl, value);
    }
    public bool? IsFriend { get; set; }
}

/// <summary>
/// A comment on a story. Time, UpdatedText, AuthorName and MenuItemActionText are excluded from
/// JSON.
/// </summary>
public class StoryComments : ObservableObject
{
    public int StoryId { get; set; }
    public string StoryType { get; set; } = "";
    public DateTime CreateDate { get; set; }
    public Author Author { get; set; } = new();
    public int ParentPostId { get; set; }
    private string _text = "";
    public string Text
    {
        get => _text;
        set => SetProperty(ref _text, value);
    }

    /// <summary>
    /// Only the largest non-zero unit of the elapsed time is shown: 1 day 3 hours shows days = 1,
    /// and 1 hour 5 minutes shows hours = 1. The comparison uses DateTime.Now, so a CreateDate in
    /// the future gives no positive unit and ends in the seconds branch.
    /// </summary>
    [JsonIgnore]
    public string Time
    {
        get
        {
            TimeSpan elapsed = DateTime.Now.Subtract(CreateDate);
            if (elapsed.Days > 0)
                return string.Format(AppResources.Number_Days, elapsed.Days.ToString());
            if (elapsed.Hours > 0)
                return string.Format(AppResources.Number_Hours, elapsed.Hours.ToString());
            if (elapsed.Minutes > 0)
                return string.Format(AppResources.Number_Min, elapsed.Minutes.ToString());
            else
                return string.Format(AppResources.Number_Seconds, elapsed.Seconds.ToString());
        }
    }

    [JsonIgnore] public string UpdatedText { get; set; } = "";

    /// <summary>
    /// Unlike StoryItem.AuthorName, no case conversion is applied here, and a null Author gives an
    /// empty string.
    /// </summary>
    [JsonIgnore]
    public string AuthorName
    {
        get
        {
            if (Author != null)
                return Author.Firstname + " " + Author.Lastname;
            else
                return "";
        }
    }

    [JsonIgnore]
    public string MenuItemActionText { get; set; } = "";
}

public class HiddenPostResponse
{
    public int Id { get; set; }
}

/// <summary>
/// TagUsers carries the ids of tagged users, and the milestone ids are null when the post has no
/// milestone.
/// </summary>
public class StoryPostRequest
{
    public int FamilyId { get; set; }
    public string Text { get; set; } = "";
    public string Subject { get; set; } = "";
    public List<int> TagUsers { get; set; } = new();
    public string Date { get; set; } = "";
    public List<StoryPostMedia> StoryPostMedias { get; set; } = new();
    public long? MilestoneId { get; set; }
    public long? MilestoneFamilyMemberProfileId { get; set; }
}

public class StoryPostMedia
{
    public MediaType MediaType { get; set; }
    public int Status { get; set; }
    public string MediaFileId { get; set; }
    public string Video { get; set; }
    public string Image { get; set; }
}

public class AddComment
{
    public string Comment { get; set; } = "";
}
#nullable disable
