/*
 * Holds the data models for a stage-based content screen. They are mostly observable objects whose
 * setters call SetProperty, so bound views are notified when a stored value changes.
 * StageRangeItem describes one entry in a stage range menu, and SetStageMenuColor picks that
 * entry's colors from selection and current-stage state. StagePage gathers a stage's header, share
 * images, sections and articles, and derives display flags from its stage type and number.
 * Read-only properties compute flags and label text on every read, and many are marked JsonIgnore
 * so the serializer skips them. FilterRequest and StoryFeedResponse carry the paging filters and
 * results of a story feed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Services.ApiService.Models
{
    #region BddStageItemResponse
    /// <summary>
    /// One selectable stage in a range menu. The computed flags below compare its own stage type
    /// and number with the parent range type and the current stage number.
    /// </summary>
    public class StageRangeItem : ObservableObject
    {
        /// <summary>
        /// Starts at -1, so an item whose number was never set does not match any non-negative
        /// currentStage passed to SetStageMenuColor.
        /// </summary>
        private int _stageNumber = -1;
        public int StageNumber { get => _stageNumber; set => SetProperty(ref _stageNumber, value); }

        /// <summary>
        /// A plain auto-property with no change notification. AllowsPregnancyVideos and
        /// StageTypeIsPregnantAfterCurrent compare StageNumber against it.
        /// </summary>
        public int CurrentStageNumber { get; set; }
        public BdpBabyStageUnitType StageUnitType { get; set; }
        private bool _isCurrentStage;
        public bool IsCurrentStage
        {
            get => _isCurrentStage;
            set
            {
                SetProperty(ref _isCurrentStage, value);
            }
        }

        private string imageSource = "";
        public string ImageSource { get => imageSource; set => SetProperty(ref imageSource, value); }

        public bool StageModeTrying { get; set; }
        private string stringValue = "";
        /// <summary>
        /// Holds one or two hex colors separated by '|', for example "#FF0000|#00FF00"; the two
        /// color properties below parse this value.
        /// </summary>
        public string StringValue { get => stringValue; set => SetProperty(ref stringValue, value); }
        public Color Color1FromStringValue
        {
            get
            {
                // Split returns at least one element even for an empty string. For
                // "#FF0000|#00FF00" the first part, "#FF0000", is parsed.
                var array = stringValue.Split("|");
                if (array.Length > 0)
                    return Color.FromHex(array[0]);

                return AppColors.TransparentColor;
            }
        }
        public Color Color2FromStringValue
        {
            get
            {
                // For "#FF0000|#00FF00" this returns the second color. For a single value such as
                // "#FF0000" it falls back to the first part, so both color properties give the
                // same color.
                var array = stringValue.Split("|");
                if (array.Length > 1)
                    return Color.FromHex(array[1]);

                return Color.FromHex(array[0]);
            }
        }
        #region MenuStage Color Change

        private Color _itemBackgroundColor = AppColors.Beige300Color;
        public Color ItemBackgroundColor
        {
            get
            {
                return _itemBackgroundColor;
            }
            set
            {
                SetProperty(ref _itemBackgroundColor, value);
            }
        }
        private Color _itemStrokeColor = AppColors.Beige400Color;
        public Color ItemStrokeColor
        {
            get
            {
                return _itemStrokeColor;
            }
            set
            {
                SetProperty(ref _itemStrokeColor, value);
            }
        }
        private Color _itemTextColor = AppColors.Primary500Color;
        public Color ItemTextColor
        {
            get
            {
                return _itemTextColor;
            }
            set
            {
                SetProperty(ref _itemTextColor, value);
            }
        }

        /// <summary>
        /// Applies three cases in priority order: selected, then matching current stage, then the
        /// default beige style. Example: StageNumber 5, IsCurrentStage true, call with currentStage
        /// 5 and isSelected false gives a Primary200 background and Primary500 text.
        /// </summary>
        public void SetStageMenuColor(int currentStage, bool isSelected = false)
        {

            if (isSelected)
            {
                ItemStrokeColor = AppColors.Primary500Color;
                ItemBackgroundColor = AppColors.Primary500Color;
                ItemTextColor = AppColors.WhiteColor;
                return;
            }
            // Needs both the passed stage number to equal this item's number and IsCurrentStage to
            // be set. This branch leaves ItemStrokeColor untouched, so it keeps whatever an
            // earlier call set, for example Primary500 after the item had been selected.
            if (currentStage == _stageNumber && IsCurrentStage)
            {
                ItemBackgroundColor = AppColors.Primary200Color;
                ItemTextColor = AppColors.Primary500Color;
                return;
            }
            ItemStrokeColor = AppColors.Beige400Color;
            ItemBackgroundColor = AppColors.Beige300Color;
            ItemTextColor = AppColors.Primary500Color;


        }
        #endregion MenuStage Color Change

        public ChildStageType ChildStageType { get; set; }
        public ChildStageType ParentRangeStageType { get; set; }
        public Enums.StageType? StageType { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// True when the item's own stage type equals the type of the range it is shown in.
        /// </summary>
        public bool IsCurrentStageType
        {
            get
            {
                return ChildStageType == ParentRangeStageType;
            }
        }
        [JsonIgnore]
        public bool StageTypeIsPregnantIsCurrentStage
        {
            get
            {
                return ChildStageType == ChildStageType.Pregnancy && this.IsCurrentStage;
            }
        }
        [JsonIgnore]
        public bool AllowsPregnancyVideos
        {
            get
            {
                // Example: Pregnancy item with StageNumber 12, CurrentStageNumber 20 and parent
                // type Pregnancy gives true. With StageNumber 21 this gives false and
                // StageTypeIsPregnantAfterCurrent gives true, so the two flags never both hold for
                // one item.
                return ChildStageType == ChildStageType.Pregnancy && StageNumber <= CurrentStageNumber && IsCurrentStageType;
            }
        }
        /// <summary>
        /// show everything but not show on trying  mode
        /// </summary>
        [JsonIgnore]
        public bool StageTypeIsChildOrToddlerNotTryingMode
        {
            get
            {
                // Looks only at the parent range type, not the item's own ChildStageType, and
                // StageModeTrying turns it off.
                return (ParentRangeStageType == ChildStageType.Baby || ParentRangeStageType == ChildStageType.Toddler)
                    && !StageModeTrying;
            }
        }
        [JsonIgnore]
        public bool StageTypeIsPregnantAfterCurrent
        {
            get
            {
                return ChildStageType == ChildStageType.Pregnancy && StageNumber > CurrentStageNumber && IsCurrentStageType;
            }
        }

        public bool IsNewBorn { get; set; }

        public string RangeType
        {
            get
            {
                // IsNewBorn takes precedence over the unit type.
                if (IsNewBorn)
                {
                    return AppResources.New_Born;
                }

                // Any unit other than Week, including values not listed, gives the Month label.
                switch (StageUnitType)
                {
                    case BdpBabyStageUnitType.Week:
                        return AppResources.Week;

                    case BdpBabyStageUnitType.Month:
                        return AppResources.Month;
                    default: return AppResources.Month;
                }

            }
        }

    }
    /// <summary>
    /// Content of one stage page. Nested objects start as new instances, so a binding path such as
    /// StageHeader.VideoUrl has an object to read until a setter replaces it.
    /// </summary>
    public class StagePage : ObservableObject
    {
        public ChildStageType ChildStageType { get; set; }
        public BdpBabyStageUnitType StageUnitType { get; set; }
        public int? StageNumber { get; set; }
        private bool _isCurrentStage;
        public bool IsCurrentStage
        {
            get => _isCurrentStage;
            set
            {
                SetProperty(ref _isCurrentStage, value);
            }
        }
        private ShareImages _shareImages = new ShareImages();
        public ShareImages ShareImages
        {
            get => _shareImages;
            set
            {

                SetProperty(ref _shareImages, value);
            }
        }
        private string _externalUrl = "";
        public string External_url
        {
            get => _externalUrl;
            set
            {
                SetProperty(ref _externalUrl, value);
            }
        }
        private StageHeader _stageHeader = new StageHeader();
        public StageHeader StageHeader
        {
            get => _stageHeader;
            set
            {
                SetProperty(ref _stageHeader, value);
            }


        }
        [JsonIgnore]
        public bool HeaderHasVideo
        {
            get
            {
                // StageNumber is nullable. A null number makes the comparison with 4 false, so
                // there is no video. Example: pregnancy stage 3 gives false even with a VideoUrl,
                // and stage 4 with a non-empty VideoUrl gives true.
                if (StageTypeIsPregnant && StageNumber >= 4)
                {
                    return !String.IsNullOrEmpty(StageHeader.VideoUrl);
                }
                return false;
            }
        }
        private ObservableCollection<SectionInfo> _section_Info = new ObservableCollection<SectionInfo>();
        public ObservableCollection<SectionInfo> Section_Info
        {
            get => _section_Info;
            set
            {
                SetProperty(ref _section_Info, value);
            }
        }
        private ObservableCollection<Article> _articles = new ObservableCollection<Article>();

        public ObservableCollection<Article> Articles
        {
            get => _articles;
            set { SetProperty(ref _articles, value); }
        }

        /// <summary>
        /// Not read by any member of this class.
        /// </summary>
        [JsonIgnore]
        public int CurrentStageNumber { get; set; }

        [JsonIgnore]
        public bool StageTypeIsPregnantIsCurrentStage
        {
            get
            {
                return StageTypeIsPregnant && this.IsCurrentStage;
            }
        }

        [JsonIgnore]
        public bool StageTypeIsPregnant
        {
            get
            {
                return ChildStageType == ChildStageType.Pregnancy;
            }
        }

        [JsonIgnore]
        public bool HideArticles
        {
            get
            {
                // With a null Articles the null-conditional gives null, and null > 0 is false. The
                // result is true only when at least one article is present.
                return Articles?.Count > 0;
            }
        }
    }
    /// <summary>
    /// The getters turn an empty string into null, so unset and empty URLs both read as null. The
    /// backing fields start as null.
    /// </summary>
    public class ShareImages : ObservableObject
    {

        private string _imageUrlBlackAndWhite;

        private string _imageUrlColored;
        public string ImageUrlColored
        {
            get
            {
                if (!string.IsNullOrEmpty(_imageUrlColored))
                {
                    return _imageUrlColored;
                }
                return null;
            }
            set
            {
                SetProperty(ref _imageUrlColored, value);
            }
        }

        public string ImageUrlBlackAndWhite
        {
            get
            {
                if (!string.IsNullOrEmpty(_imageUrlBlackAndWhite))
                {
                    return _imageUrlBlackAndWhite;
                }
                return null;

            }
            set
            {
                SetProperty(ref _imageUrlBlackAndWhite, value);
            }
        }

    }
    /// <summary>
    /// Carries the same two URLs as ShareImages. Here the fields start as empty strings, and the
    /// getters return the stored value unchanged, empty strings included.
    /// </summary>
    public class shareImages : ObservableObject
    {
        private string _imageUrlBlackAndWhite = "";
        private string _imageUrlColored = "";
        public string ImageUrlColored
        {
            get => _imageUrlColored;
            set
            {
                SetProperty(ref _imageUrlColored, value);
            }
        }
        public string ImageUrlBlackAndWhite
        {
            get => _imageUrlBlackAndWhite;
            set
            {
                SetProperty(ref _imageUrlBlackAndWhite, value);
            }
        }
    }
    public class StageHeader : ObservableObject
    {

        /// <summary>
        /// Starts at 0 rather than null, so PregnancyPassedPercentageText shows "0%" until a value
        /// is set.
        /// </summary>
        private float? _pregnancyPassedPercentage = 0;
        public float? PregnancyPassedPercentage
        {
            get => _pregnancyPassedPercentage;
            set { SetProperty(ref _pregnancyPassedPercentage, value); }
        }
        private string _imageUrl = "";
        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                SetProperty(ref _imageUrl, value);
            }
        }

        private string _videoUrl = "";
        public string VideoUrl
        {
            get => _videoUrl;
            set
            {
                SetProperty(ref _videoUrl, value);
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification. The label properties below read them
        /// on every access.
        /// </summary>
        public int StageNumber { get; set; }
        public int? Week { get; set; }

        public int? Day { get; set; }
        public int? PregnancyDaysLeft { get; set; }

        [JsonIgnore]
        public int CurrentStageNumber { get; set; }

        #region StageHeaderValueLabels
        [JsonIgnore]
        public string StageNumberText
        {
            get
            {
                return $"{AppResources.Week} {StageNumber}";
            }
        }
        [JsonIgnore]
        public string WeekDayText
        {
            get
            {
                // Example: Week 12 and Day 3 give "(12+3)". When both are null the result is
                // "(+)".
                return $"({(Week.HasValue ? Week.Value.ToString() : "")}+{(Day.HasValue ? Day.Value.ToString() : "")})";
            }
        }
        [JsonIgnore]
        public string PregnancyDaysLeftText
        {
            // Example: 40 gives "40" followed by the Days_Left text. When the value is null only a
            // single space remains.
            get => $"{(PregnancyDaysLeft.HasValue ? PregnancyDaysLeft.Value.ToString() : "")} {(PregnancyDaysLeft.HasValue ? AppResources.Days_Left : "")}";
        }
        [JsonIgnore]
        public string PregnancyPassedPercentageText
        {
            // float.ToString uses the current culture, so 37.5 may show as "37.5" or "37,5". When
            // the value is null the text starts with "%".
            get => $"{(PregnancyPassedPercentage.HasValue ? PregnancyPassedPercentage.Value.ToString() : "")}% {AppResources.Has_Passed}";
        }
        #endregion StageHeaderValueLabels
    }

    public class SectionInfo : ObservableObject
    {
        public string SectionTitle { get; set; } = "";
        public string SectionSubTitle { get; set; } = "";
        public string SectionText { get; set; } = "";
        /// <summary>
        /// The margin and the section flag are JsonIgnore layout state set on the client; they do
        /// not come from the response.
        /// </summary>
        private Thickness _sectionTopMargin = new Thickness(0, 0, 0, 0);
        [JsonIgnore]
        public Thickness SectionTopMargin { get => _sectionTopMargin; set => SetProperty(ref _sectionTopMargin, value); }
        private bool _addPregnancyOrChildSection = false;
        [JsonIgnore]
        public bool AddPregnancyOrChildSection { get => _addPregnancyOrChildSection; set => SetProperty(ref _addPregnancyOrChildSection, value); }

    }
    #endregion BddStageItemResponse

    /// <summary>
    /// Paging and filter parameters for a feed request. ItemsPerPage is a string defaulting to
    /// "10", and the array filters default to empty arrays rather than null.
    /// </summary>
    public class FilterRequest
    {
        public string CursorId { get; set; } = "";
        public string ItemsPerPage { get; set; } = "10";
        public string[] SnackableTypes { get; set; } = Array.Empty<string>();
        public string[] Tags { get; set; } = Array.Empty<string>();
        public string[] Users { get; set; } = Array.Empty<string>();
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }

    /// <summary>
    /// Uses List rather than ObservableCollection, so only assigning a whole new list raises a
    /// change notification. Adding to or removing from an existing list does not.
    /// </summary>
    public class StoryFeedResponse : ObservableObject
    {
        private List<FilterPostType> _filterPostTypes = new List<FilterPostType>();
        public List<FilterPostType> FilterPostTypes { get => _filterPostTypes; set => SetProperty(ref _filterPostTypes, value); }

        private List<StoryItem> _storyItems = new List<StoryItem>();
        public List<StoryItem> StoryItems { get => _storyItems; set => SetProperty(ref _storyItems, value); }
    }
    public class FilterPostType : ObservableObject
    {
        private string _filterName = "";
        public string FilterName
        {
            get => _filterName;
            set => SetProperty(ref _filterName, value);
        }
        private string _filterType = "";
        public string FilterType
        {
            get => _filterType;
            set
            {
                SetProperty(ref _filterType, value);
            }
        }
        /// <summary>
        /// The selection state of one filter. It raises change notification so bound views can show
        /// whether the filter is selected.
        /// </summary>
        private bool _isSlected;
        public bool IsSlected
        {
            get => _isSlected;
            set
            {
                SetProperty(ref _isSlected, value);

            }
        }
    }
}
