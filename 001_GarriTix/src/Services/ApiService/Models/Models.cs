/*
 * Holds the data models that the app exchanges with its API and binds to its screens, mostly as
 * ObservableObject types so that bound views update when a value changes. PhotoBookPageV2 carries
 * one photo book page. Its content setters mark the page as changed and record which part of its
 * canvas needs redrawing, and its read-only properties turn template type, page number and those
 * flags into labels, margins, colours and validity checks. The other classes are plain request and
 * response shapes for print image sizes, point history, membership levels, code redemption, point
 * transfers, privacy and notification settings. StagesRange keeps a list of stage entries and
 * flags the first newborn-week entry each time the list is replaced.
 */
using EvriLia.Maui.Models;
using EvriLia.Shared.ViewModels;
using System.Text.Json.Serialization;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json;
using EvriLia.Maui.Resources.Theming;
using GarriTix.Models.Local;

namespace GarriTix.Services.ApiService.Models;

/// <summary>
/// One photo book page, serialized to and from the API with System.Text.Json. Properties marked
/// JsonIgnore hold editor and render state only. The content setters share three flags: IsChanged,
/// RefreshCanvas and RefreshType. Within this class, those setters only ever set RefreshCanvas to
/// true and never lower RefreshType.
/// </summary>
public class PhotoBookPageV2 : ObservableObject, ITemplateBaseTemplateModel
{
    #region Propteries


    //from api
    public int PhotoBookPageId { get; set; }
    public DateTime? LastModifiedDate { get; set; }
    public int PhotobookRefId { get; set; }
    /// <summary>
    /// Raises change notifications for the four computed properties that read PageNumber. Without
    /// them, bound labels and margins would keep showing the old page number and side.
    /// </summary>
    public int PageNumber
    {
        get => _pageNumber;
        set
        {
            // SetProperty returns false when the new value equals the old one, so assigning the
            // same number marks nothing as changed and raises no extra notifications.
            if (SetProperty(ref _pageNumber, value))
            {
                IsChanged = true;
                OnPropertyChanged(nameof(PageNumberText));
                OnPropertyChanged(nameof(PageTitle));
                OnPropertyChanged(nameof(PageIsLeftAlignedInBook));
                OnPropertyChanged(nameof(MarginFlexLayout));
            }
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (SetProperty(ref _title, value))
            {
                IsChanged = true;
                RefreshCanvas = true;

                // RefreshType is only raised here, never lowered, so a pending wider redraw such
                // as All is not narrowed to a text-only redraw. The comparison relies on the
                // declared order of the enum values.
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    public string Text
    {
        // Returns an empty string when the backing field is null, so consumers never see null,
        // even after deserializing a null value.
        get => !string.IsNullOrEmpty( _text )? _text : "";
        set
        {
            
            if (SetProperty(ref _text, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    /// <summary>
    /// Flags an Emoj redraw. Like the text setters, it keeps a larger pending RefreshType if one is
    /// already set.
    /// </summary>
    public bool ShowIllustration
    {
        get => _showIllustration;
        set
        {
            if (SetProperty(ref _showIllustration, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Emoj)
                { RefreshType = RefreshCanvasContentType.Emoj; }
            }
        }
    }

    /// <summary>
    /// The image size and crop setters only raise change notifications. They leave IsChanged and
    /// the refresh flags untouched, so cropping alone does not make PageIsValidForSave true.
    /// </summary>
    public float BaseImageWidth
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }
    public float BaseImageHeight
    {
        get => _hight;
        set => SetProperty(ref _hight, value);
    }
    public float CropLeft
    {
        get => _left;
        set => SetProperty(ref _left, value);
    }
    public float CropTop
    {
        get => _top;
        set => SetProperty(ref _top, value);
    }
    public float CropRight
    {
        get => _right;
        set => SetProperty(ref _right, value);
    }
    public float CropBottom
    {
        get => _bottom;
        set => SetProperty(ref _bottom, value);
    }

    public string Preamble
    {
        get => _preamble;
        set
        {
            if (SetProperty(ref _preamble, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    public string EventTime
    {
        get => _eventTime;
        set
        {
            if (SetProperty(ref _eventTime, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    public string ExtraField1
    {
        get => _extrafield1;
        set
        {
            if (SetProperty(ref _extrafield1, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    public string ExtraField2
    {
        get => _extrafield2;
        set
        {
            if (SetProperty(ref _extrafield2, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                if (RefreshType < RefreshCanvasContentType.Text)
                { RefreshType = RefreshCanvasContentType.Text; }
            }
        }
    }
    /// <summary>
    /// A theme change forces RefreshType to All unconditionally. Unlike the text and image setters,
    /// it does not set RefreshCanvas.
    /// </summary>
    public ColorThemeType ColorThemeType
    {
        get => _colorThemeType;
        set
        {
            if (SetProperty(ref _colorThemeType, value))
            {
                IsChanged = true;
                RefreshType = RefreshCanvasContentType.All;
            }
        }
    }
    /// <summary>
    /// Same handling as ColorThemeType: any format change requests a full redraw without setting
    /// RefreshCanvas.
    /// </summary>
    public ImageFormatType ImageFormatType
    {
        get => _imageFormatType;
        set
        {
            if (SetProperty(ref _imageFormatType, value))
            {
                IsChanged = true;
                RefreshType = RefreshCanvasContentType.All;
            }
        }
    }
    public string Image
    {
        get => _image;
        set
        {
            if (SetProperty(ref _image, value))
            {
                IsChanged = true;
                RefreshCanvas = true;
                // An image redraw is requested only if the pending type is below Image, following
                // the same no-downgrade rule as the text fields.
                if (RefreshType < RefreshCanvasContentType.Image)
                { RefreshType = RefreshCanvasContentType.Image; }
            }
        }
    }

    /// <summary>
    /// The cache name, thumbnail and template setters mark the page changed but request no canvas
    /// redraw.
    /// </summary>
    public string ImageCacheName
    {
        get => _imageCacheName;
        set
        {
            if (SetProperty(ref _imageCacheName, value))
            {
                IsChanged = true;
            }
        }
    }
    public string PageThumbnail
    {
        get => _pageThumbnail;
        set
        {
            if (SetProperty(ref _pageThumbnail, value))
            {
                IsChanged = true;
            }
        }
    }
    /// <summary>
    /// Falls back to an embedded resource name that depends on the template when no cache name is
    /// stored. For example, an EmptyPage with an empty cache name yields the
    /// photopage_empty_page.jpeg resource. Setting the property to an empty string brings the
    /// fallback back.
    /// </summary>
    public string PageThumbnailCacheName
    {
        get
        {
            if (string.IsNullOrEmpty(_pageThumbnailCacheName)) 
            {
                switch (PageTemplateType)
                {
                    case PageTemplateType.CoverFront: { return "GarriTix.Resources.EmbeddedImages.photopage_coverfront.jpeg"; }
                    case PageTemplateType.WelcomeStandard: { return "GarriTix.Resources.EmbeddedImages.photopage_welcomestandard.jpeg"; }
                    case PageTemplateType.EmojiStandard: { return "GarriTix.Resources.EmbeddedImages.photopage_emojstandard.png"; }
                    case PageTemplateType.MyInfoStandard: { return "GarriTix.Resources.EmbeddedImages.photopage_myinfostandard.jpeg"; }
                    case PageTemplateType.StandardPhoto: { return "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_squre.jpeg"; }
                    case PageTemplateType.EmptyPage: { return "GarriTix.Resources.EmbeddedImages.photopage_empty_page.jpeg"; }
                    case PageTemplateType.CoverBack: { return "GarriTix.Resources.EmbeddedImages.photopage_coverback.jpeg"; }

                    // Templates without an embedded fallback, NameTag30X13 among them, return the
                    // stored value, which may be empty or null.
                    default: break;
                }
            }

            return _pageThumbnailCacheName;
        }
        set
        {
            if (SetProperty(ref _pageThumbnailCacheName, value))
            {
                IsChanged = true;
            }
        }
    }

    public PageTemplateType PageTemplateType
    {
        get => _pageTemplateType;
        set
        {
            if (SetProperty(ref _pageTemplateType, value))
            {
                IsChanged = true;
            }
        }
    }

    /// <summary>
    /// Makes a deep copy by round-tripping the page through JSON. JsonIgnore state such as
    /// selection, drag and canvas validity returns to its field defaults in the copy. Because the
    /// getter runs during serialization, the copy stores the fallback thumbnail name in its backing
    /// field.
    /// </summary>
    public PhotoBookPageV2 Clone()
    {
        var serializedJson = JsonSerializer.Serialize<PhotoBookPageV2>(this);
        // Deserialization assigns each property through its setter. Any value that differs from
        // the field default therefore sets IsChanged, and text or image values also set
        // RefreshCanvas and RefreshType on the copy.
        var dublicateSideData = JsonSerializer.Deserialize<PhotoBookPageV2>(serializedJson);
        // Clears the IsChanged flag that the setters raised while deserializing, so a fresh clone
        // counts as unchanged. RefreshCanvas and RefreshType keep whatever deserialization set.
        dublicateSideData.IsChanged = false;
        return dublicateSideData;
    }

    #endregion Properties

    #region render state properties


    //only used for local tempates
    public int TemplateType { get; } = 1;  //always 1s

    //only used for local tempates
    public string TemplateName { get; set; } = "";  //see pagetype enum

    #endregion


    #region not a part of the api serialization


    [JsonIgnore]
    public bool IsBeingDragged
    {
        get => _isBeingDragged;
        set { SetProperty(ref _isBeingDragged, value); }
    }
    [JsonIgnore]
    public bool IsBeingDraggedOverExpandLeftSide
    {
        get => _isBeingDraggedOverExpandLeftSide;
        set { SetProperty(ref _isBeingDraggedOverExpandLeftSide, value); }
    }
    [JsonIgnore]
    public bool IsBeingDraggedOverExpandRightSide
    {
        get => _isBeingDraggedOverExpandRightSide;
        set { SetProperty(ref _isBeingDraggedOverExpandRightSide, value); }
    }
    [JsonIgnore]
    public bool IsSelected
    {
        get => _isSelected;
        set { if (SetProperty(ref _isSelected, value)) { OnPropertyChanged(nameof(BorderColorSelectTemplate)); } }
    }
    /// <summary>
    /// The setter always raises PageIsValidForSave, even when the value is unchanged, because that
    /// property depends on this flag and on CanvasRenderIsValid.
    /// </summary>
    [JsonIgnore]
    public bool IsChanged
    {
        get => _isChanged;
        set
        {
            SetProperty(ref _isChanged, value);
            OnPropertyChanged(nameof(PageIsValidForSave));
        }
    }
    [JsonIgnore]
    public bool HasImageNotSaved
    {
        get => _hasImageNotSaved;
        set
        {
            SetProperty(ref _hasImageNotSaved, value);
        }
    }
    /// <summary>
    /// Keeps RefreshCanvasOpacity in step with the flag: 0.6 while a redraw is pending and 0.05
    /// otherwise. The opacity stays at its field default of 0 until this setter first runs.
    /// </summary>
    [JsonIgnore]
    public bool RefreshCanvas
    {
        get => _refreshCanvas;
        set
        {
            SetProperty(ref _refreshCanvas, value);
            RefreshCanvasOpacity = RefreshCanvas ? 0.6 : 0.05;
        }
    }
    [JsonIgnore]
    public double RefreshCanvasOpacity
    {
        get => _refreshCanvasOpacity;
        set
        {
            SetProperty(ref _refreshCanvasOpacity, value);
        }
    }

    [JsonIgnore]
    public RefreshCanvasContentType RefreshType
    {
        get => _refreshTyp;
        set
        {
            SetProperty(ref _refreshTyp, value);
        }
    }

    /// <summary>
    /// Black border when selected, the primary 200 colour otherwise. IsSelected raises the
    /// notification that refreshes this value.
    /// </summary>
    [JsonIgnore]
    public Color BorderColorSelectTemplate
    {
        get
        {
            if (IsSelected) { return AppColors.BlackColor; }
            else { return AppColors.Primary200Color; }
        }
    }

    /// <summary>
    /// Checks per template whether the page has the content it needs. For example, a CoverFront
    /// with a cached image name, the title "Summer" and a valid canvas render passes, while the
    /// same page with an empty title fails.
    /// </summary>
    [JsonIgnore]
    public bool IsValid
    {
        get
        {

            // A page counts as having an image if a cache name is stored or an image is still
            // waiting to be saved.
            bool pageHaveAima = !string.IsNullOrEmpty(ImageCacheName) || HasImageNotSaved;

            switch (PageTemplateType)
            {
                case PageTemplateType.CoverFront: { return pageHaveAima && !string.IsNullOrEmpty(Title) && CanvasRenderIsValid; }
                case PageTemplateType.EmptyPage: { return true; }
                case PageTemplateType.WelcomeStandard: { return !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Text) && CanvasRenderIsValid; }
                case PageTemplateType.EmojiStandard: { return true; }
                case PageTemplateType.MyInfoStandard: { return pageHaveAima && !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Preamble) && !string.IsNullOrEmpty(ExtraField1) && !string.IsNullOrEmpty(ExtraField2) && CanvasRenderIsValid; }
                case PageTemplateType.CoverBack: { return pageHaveAima; }
                case PageTemplateType.StandardPhoto: { return pageHaveAima; }


                // Any template not listed, including NameTag30X13, is always invalid.
                default: return false;
            }

        }
    }


    [JsonIgnore]
    public double ThumbnailWidth
    {
        get => thumbnailWidth;
        set
        {
            SetProperty(ref thumbnailWidth, value);
        }
    }
    [JsonIgnore]
    public double ThumbnailHeight
    {
        get => thumbnailHeight;
        set
        {
            SetProperty(ref thumbnailHeight, value);
        }
    }

    /// <summary>
    /// Defaults to true through its field, so a new page or a clone counts as rendered until this
    /// is set otherwise.
    /// </summary>
    [JsonIgnore]
    public bool CanvasRenderIsValid
    {
        get => _canvasRenderIsValid ;
        set
        {
            SetProperty(ref _canvasRenderIsValid, value);
            OnPropertyChanged(nameof(PageIsValidForSave));
        }
    }

    [JsonIgnore]
    public bool PageIsValidForSave
    {
        // Reads the backing field directly. This check does not use IsValid, so a changed page
        // with a valid render can be saved even while its content checks fail.
        get => (IsChanged && _canvasRenderIsValid);
    }

    /// <summary>
    /// Covers use their own translated names. Every other page formats its number into the
    /// Page_Number resource string.
    /// </summary>
    [JsonIgnore]
    public string PageTitle
    {
        get
        {
            switch (PageTemplateType)
            {
                case PageTemplateType.CoverFront: { return GarriTix.Resources.Translations.AppResources.Cover_Front; }
                case PageTemplateType.CoverBack: { return GarriTix.Resources.Translations.AppResources.Cover_Back; }
                default:
                    {
                        return string.Format(GarriTix.Resources.Translations.AppResources.Page_Number, PageNumber.ToString());
                    }
            }

        }
    }
    
    /// <summary>
    /// Returns Thickness values in left, top, right, bottom order. Covers get 8 on both sides.
    /// Other pages get the wider 8 on their outer side: page 3 is left-aligned and gets (8,4,4,4),
    /// while page 4 gets (4,4,8,4).
    /// </summary>
    [JsonIgnore]
    public Thickness MarginFlexLayout
    {
        get
        {

            switch (PageTemplateType)
            {
                case PageTemplateType.CoverFront: { return new Thickness(8, 4, 8, 4); }
                case PageTemplateType.CoverBack: { return new Thickness(8, 4, 8, 4); }
                default:
                    {
                        if (PageIsLeftAlignedInBook)
                        { return new Thickness(8, 4, 4, 4); }
                        else
                        { return new Thickness(4, 4, 8, 4); }
                    }
            }
            
        }
    }

    /// <summary>
    /// Odd page numbers are left-aligned. Zero and other even numbers are not. In C#, -3 % 2 is -1,
    /// so negative odd numbers also count as left-aligned.
    /// </summary>
    [JsonIgnore]
    public bool PageIsLeftAlignedInBook
    {
        get
        {
            if( PageNumber % 2 == 0) {return false;} 
            return true; 
        }
    }

    /// <summary>
    /// Checks run in order: front cover, back cover, then page 1, which shows the blank-page text,
    /// or an empty string for NameTag30X13. All other pages show the Page resource followed by a
    /// space and the number, so page 4 becomes that text followed by " 4".
    /// </summary>
    [JsonIgnore]
    public string PageNumberText
    {
        get
        {
            if (PageTemplateType == PageTemplateType.CoverFront) { return GarriTix.Resources.Translations.AppResources.Cover_Front; }
            if (PageTemplateType == PageTemplateType.CoverBack) { return GarriTix.Resources.Translations.AppResources.Cover_Back; }
            if (PageNumber ==1  ) { if (PageTemplateType != PageTemplateType.NameTag30X13) { return GarriTix.Resources.Translations.AppResources.Blank_Page; } else { return ""; } }

            return string.Format(GarriTix.Resources.Translations.AppResources.Page + " {0}", PageNumber.ToString());

        }
    }

    /// <summary>
    /// Orange when IsValid fails and green when it passes. Any change to the fields IsValid reads
    /// only reaches this binding when some other notification causes a re-read.
    /// </summary>
    [JsonIgnore]
    public Color StatusBackgroundColor
    {
        get
        {
            if (!IsValid) { return AppColors.SignalOrangeColor; }
            else { return AppColors.SignalGreenColor; }
        }
    }

    [JsonIgnore]
    public bool ShowMulticolorIcon
    {
        get
        {
            if (PageTemplateType.StandardPhoto == PageTemplateType) { return true; }
            else { return false; }
        }
    }

    /// <summary>
    /// Picks one of two icon-font glyphs, depending only on IsValid.
    /// </summary>
    [JsonIgnore]
    public string StatusIconFont
    {
        get
        {
            if (IsValid) { return "\ueA52"; }
            else { return "\ueA51"; }
        }
    }

    #endregion not a part of the api serialization



    private int _pageNumber;
    private string _title = "";
    private string _text = "";
    private bool _showIllustration = true;
    private string _eventTime = "";
    private string _preamble = "";
    private string _extrafield1 = "";
    private string _extrafield2 = "";

    private float _width;
    private float _hight;
    private float _left;
    private float _top;
    private float _right;
    private float _bottom;

    private ColorThemeType _colorThemeType;
    private ImageFormatType _imageFormatType;

    private string _image = "";
    private string _imageCacheName="";
    private string _pageThumbnail = "";
    private string _pageThumbnailCacheName = "";

    /// <summary>
    /// New pages start as StandardPhoto, with ShowIllustration on, canvas render valid, and
    /// RefreshType All so that the first draw is a full one.
    /// </summary>
    private PageTemplateType _pageTemplateType = PageTemplateType.StandardPhoto;

    private bool _isBeingDragged;
    private bool _isBeingDraggedOverExpandLeftSide;
    private bool _isBeingDraggedOverExpandRightSide;
    private bool _isSelected;
    private bool _isChanged;
    private bool _hasImageNotSaved = false;
    private bool _refreshCanvas = false;
    private double _refreshCanvasOpacity;
    private RefreshCanvasContentType _refreshTyp = RefreshCanvasContentType.All;
    private bool _canvasRenderIsValid = true;
    private double thumbnailWidth;
    private double thumbnailHeight;
}



/// <summary>
/// Pixel sizes for a printed image. For a PrintWidth of 100, MinWidth is 300 and RecommendedWidth
/// is 400. AspectRate divides in floating point, so 150 by 100 gives 1.5, and a PrintHeight of 0
/// gives infinity or NaN rather than an exception.
/// </summary>
public class PrintProductImageData
{
    public float PrintWidthProcent { get; set; }

    public float PrintHeightProcent { get; set; }

    public int PrintWidth { get; set; }

    public int PrintHeight { get; set; }



    public int MinWidth { get => PrintWidth * 3; }

    public int MinHeight { get => PrintHeight * 3; }

    public int RecommendedWidth { get => PrintWidth * 4; }

    public int RecommendedHeight { get => PrintHeight * 4; }


    public int PrintMaxDpiWidth { get; set; }

    public int PrintMaxDpiHeight { get; set; }

    public float AspectRate { get => (float)PrintWidth / (float)PrintHeight; }

    public PrintProductImageData(float printWidthProcent, float printHeightProcent, int printWidth, int printHeight, int printMaxDpiWidth, int printMaxDpiHeight)
    {
        this.PrintWidthProcent = printWidthProcent;
        this.PrintHeightProcent = printHeightProcent;
        this.PrintWidth = printWidth;
        this.PrintHeight = printHeight;
        this.PrintMaxDpiWidth = printMaxDpiWidth;
        this.PrintMaxDpiHeight = printMaxDpiHeight;
    }


    /// <summary>
    /// This overload leaves both percentage properties at 0.
    /// </summary>
    public PrintProductImageData(int printWidth, int printHeight, int printMaxDpiWidth, int printMaxDpiHeight)
    {
        this.PrintWidth = printWidth;
        this.PrintHeight = printHeight;
        this.PrintMaxDpiWidth = printMaxDpiWidth;
        this.PrintMaxDpiHeight = printMaxDpiHeight;
    }


}


/// <summary>
/// One entry of the point history list, with display text, icon and colour derived from its raw
/// fields.
/// </summary>
public class PointHistoryResponse : ObservableObject
{
    public string Reference { get; set; } = "";

    public string Title { get; set; } = "";

    public string Description { get; set; } = "";

    /// <summary>
    /// Falls back to Description when no event text is set, or when it has been set to null or an
    /// empty string.
    /// </summary>
    public string Event
    {
        get
        {
            if (String.IsNullOrEmpty(_event)) 
            {
                return Description;
            }
            return _event;
        }

        set
        {
            SetProperty(ref _event, value);

        }
    }

    public int TransactionType { get; set; }

    public int Points { get; set; }

    public DateTime Date { get; set; }

    public int CamapaignCodes { get; set; }


    /// <summary>
    /// Any non-zero point count, negative values included, is shown as points. Only zero points
    /// switches the text to the campaign code count, so an entry with 0 points and 2 codes reads
    /// "2" followed by the campaign code label.
    /// </summary>
    public string PointTransactionText
    {

        get
        {
            if (Points != 0)
            {
                return Points.ToString() + " " + GarriTix.Resources.Translations.AppResources.Points;
            }
            else
            {
                return CamapaignCodes.ToString() + " " + GarriTix.Resources.Translations.AppResources.Campaign_Code;
            }    
        }
    }
    /// <summary>
    /// Uses the same zero test as PointTransactionText: the primary colour for point entries and
    /// gold for campaign-code entries.
    /// </summary>
    public Color ColorStar { get => (Points != 0) ? AppColors.Primary500Color : AppColors.Gold500Color; }

    /// <summary>
    /// Formats the date in the current culture's short date pattern, dropping the time.
    /// </summary>
    public string TimeStamp { get => Date.ToShortDateString(); }


    /// <summary>
    /// Maps transaction types 1 to 6 to icon-font glyphs. Types 3 and 6 share a glyph, and any
    /// other value gets the default glyph.
    /// </summary>
    public String TypeIcon
    {

        get
        {
            switch (this.TransactionType)
            {
                case 1:
                    return "\ueA3C";

                case 2:
                    return "\ueA3E";

                case 3:
                    return "\ueA3B";

                case 4:
                    return "\ueA3F";

                case 5:
                    return "\ueA3D";

                case 6:
                    return "\ueA3B";

                default:
                    return "\ueA1F";

            }


        }
    }

    private string _event = "";
}


/// <summary>
/// Membership level data plus layout values that make gold members use a different grid arrangement
/// from the other levels.
/// </summary>
public class MembershipLevelResponse : ObservableObject
{
    public string MemberLabel { get; set; } = "";

    public string PointsBlockLabel { get; set; } = "";

    public float PointsForUpgradePercentage { get; set; }

    public string Link { get; set; } = "";

    public string LinkText { get; set; } = "";

    /// <summary>
    /// Level is compared with these lowercase strings using ordinal, case-sensitive equality. A
    /// value such as "Gold" matches none of them, so it gets an empty IconUrl, shows progress and
    /// uses the non-gold layout.
    /// </summary>
    private const string gold = "gold";

    private const string silver = "silver";

    private const string bronze = "bronze";

    public string Level { get; set; } = "";

    public string IconUrl
    {
        get
        {
            string url = "";


            switch (this.Level)
            {
                case bronze:
                    {
                        url = "medal_bronze.png";
                        break;
                    }
                case silver:
                    {
                        url = "medal_silver.png";
                        break;
                    }
                case gold:
                    {
                        url = "medal_gold.png";
                        break;
                    }
                default:
                    break;
            }
            return url;
        }
    }

    /// <summary>
    /// Progress is hidden only at gold. Bronze, silver and any unrecognised level show it.
    /// </summary>
    public bool ShowProgress
    {
        get
        {
            bool returnValue;

            switch (this.Level)
            {
                case bronze:
                    {
                        returnValue = true;
                        break;
                    }
                case silver:
                    {
                        returnValue = true;
                        break;
                    }
                case gold:
                    {
                        returnValue = false;
                        break;
                    }
                default:
                    returnValue = true;
                    break;
            }
            return returnValue;
        }
    }

    /// <summary>
    /// The link, column and row-span properties work as a set: gold puts the link in column 1 with
    /// span 1, left-aligned, beside an icon spanning 4 rows. Any other level puts the link in
    /// column 0 spanning 2 columns, centred, under an icon spanning 2 rows.
    /// </summary>
    public int LinkColumnSpan
    {
        get
        {
            if (this.Level == gold)
                return 1;

            return 2;
        }
    }

    /// <summary>
    /// Only gold and silver qualify. Bronze and unrecognised levels do not.
    /// </summary>
    public bool ValidForStampcard
    {
        get
        {
            return this.IsGoldLevel || this.IsSilverLevel;
        }
    }
    public int LinkColumn
    {
        get
        {
            if (this.Level == gold)
                return 1;

            return 0;
        }
    }

    public int IconRowSpan
    {
        get
        {
            if (this.Level == gold)
                return 4;

            return 2;
        }
    }

    public bool IsGoldLevel
    {
        get
        {
            return this.Level == gold;
        }
    }
    public bool IsSilverLevel
    {
        get
        {
            return this.Level == silver;
        }
    }

    public bool IsBronzeLevel
    {
        get
        {
            return this.Level == bronze;
        }
    }
    public LayoutOptions LinkHorizontalOptions
    {
        get
        {
            if (this.Level == gold)
                return LayoutOptions.Start;

            return LayoutOptions.Center;
        }
    }
}

/// <summary>
/// Result of redeeming a code. Details starts as an empty object, so reading its fields never meets
/// a null Details unless the response itself sets it to null.
/// </summary>
public class RedeemCodeResponse : ObservableObject
{
    public int ResultCode { get; set; }

    public string Description { get; set; } = "";

    public string ServerMessage { get; set; } = "";

    public int Points { get; set; }

    public int CampaignCodes { get; set; }

    public RedeemCodeDetailsResponse Details { get; set; } = new RedeemCodeDetailsResponse();
}

/// <summary>
/// Here Points is a string, unlike the integer point counts in the other responses.
/// </summary>
public class RedeemCodeDetailsResponse : ObservableObject
{
    public string ProductName { get; set; } = "";

    public int MaterialId { get; set; }

    public string ProductSize { get; set; } = "";

    public string Points { get; set; } = "";

    public string Reference { get; set; } = "";
}

/// <summary>
/// Asks the API to move a balance. IsCampaignCode tells it whether Balance counts campaign codes or
/// points.
/// </summary>
public class TransferPointsRequest
{
    public int Balance { get; set; }

    public bool IsCampaignCode { get; set; }
}

/// <summary>
/// Totals returned after a transfer. They are doubles, while the request sends an integer balance.
/// </summary>
public class TransferPointsResponse
{

    public Double TotalCodes { get; set; }

    public Double TotalPoints { get; set; }
}


public class ConvertCodesRequest
{
    public int CampaignCodes { get; set; }
}

/// <summary>
/// Result of converting campaign codes: the code total, how many were sent and how many points came
/// back.
/// </summary>
public class ConvertCodesResponse
{
    public Double TotalCampaignCodes { get; set; }
    public Double SentCodes { get; set; }
    public Double ReceivedPoints { get; set; }
}

/// <summary>
/// Screen texts for the code conversion view, with property names kept exactly as given here.
/// </summary>
public class ConvertCodesTitlesResponse
{
    public string Headline { get; set; } = "";
    public string Description { get; set; } = "";
    public string campaignCodesLabel { get; set; } = "";
    public string numberOfCodesLabel { get; set; } = "";
    public string buttonText { get; set; } = "";
}

public class TransferPointsTitlesResponse
{
    public string Headline { get; set; } = "";
    public string Description { get; set; } = "";
    public string pointsForTransferLabel { get; set; } = "";
    public string codesForTransferLabel { get; set; } = "";
    public string numberOfPointsLabel { get; set; } = "";
    public string numberOfCodesLabel { get; set; } = "";
    public string transferPointsButtonText { get; set; } = "";
    public string transferCodesButtonText { get; set; } = "";

    public string selectNumberLabel { get; set; } = "";
}

/// <summary>
/// A privacy option. Type and Name are serialized, while IsReadPrivacy and IsSelected are local UI
/// state kept out of JSON.
/// </summary>
public class PrivacyModel : ObservableObject
{

    public int Type { get; set; }
    public string Name 
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    private string _name = "";

    [JsonIgnore]
    public bool IsReadPrivacy { get; set; }

    [JsonIgnore]
    public bool IsSelected
    {
        get => _isSelected;
        set { SetProperty(ref _isSelected, value); }
    }

    private bool _isSelected;
}

/// <summary>
/// A user's privacy settings. The current read privacy and both option lists start as empty,
/// non-null objects.
/// </summary>
public class PrivacySettings
{

    public PrivacyModel ReadPrivacy { get; set; } = new PrivacyModel();
    public bool AllowCommentsAndLikes { get; set; }

    public List<PrivacyModel> AvailableInteractPrivacies { get; set; } = new List<PrivacyModel>();
    public List<PrivacyModel> AvailableReadPrivacies { get; set; } = new List<PrivacyModel>();
}

public class NotificationSettingsModel
{

    public bool Enabled { get; set; }

    public string Title { get; set; } = "";

}

/// <summary>
/// Notification preferences per category. Each category starts as a non-null model, disabled and
/// with an empty title.
/// </summary>
public class NotificationSettings
{
    public int GbwUserId { get; set; }

    public NotificationSettingsModel PostNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel MilestoneNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel CommentNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel LikeNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel FriendNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel InviteNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel WeeklyReminderNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel ChangeStageNotificationType { get; set; } = new NotificationSettingsModel();
    public NotificationSettingsModel ChecklistNotificationType { get; set; } = new NotificationSettingsModel();

}

/// <summary>
/// Stage ranges for a child. Replacing the list marks the newborn entry.
/// </summary>
public class StagesRange
{

    private List<StageRangeItem> _stageRanges = new List<StageRangeItem>();

    public ChildStageType ChildStageType { get; set; }
    public int CurrentStage { get; set; }

    /// <summary>
    /// Only assigning a new list re-runs DetermineNewBornIndex. Adding to or editing the current
    /// list in place leaves the flags stale until that method is called again. Assigning null makes
    /// it throw a NullReferenceException.
    /// </summary>
    public List<StageRangeItem> StageRanges
    {
        get => _stageRanges;
        set
        {
            _stageRanges = value;
            DetermineNewBornIndex();
        }
    }
    public BdpBabyStageUnitType CurrentStageUnit { get; set; }

    public StagesRange()
    {

    }

    /// <summary>
    /// Flags at most one entry: the first one whose unit is Week and whose own ChildStageType is
    /// Baby. For units Month/Baby, Week/Baby, Week/Baby, only the second entry is flagged. The
    /// StagesRange-level ChildStageType is not consulted.
    /// </summary>
    public void DetermineNewBornIndex()
    {
        // Clears every flag first, so an entry flagged by an earlier call does not stay flagged
        // when a different entry now matches.
        foreach (var item in StageRanges)
        {
            item.IsNewBorn = false;
        }

        foreach (var item in StageRanges)
        {
            if (item.StageUnitType == BdpBabyStageUnitType.Week && item.ChildStageType == ChildStageType.Baby)
            {
                item.IsNewBorn = true;
                // Stops at the first match, which is what keeps the flag on a single entry.
                return;
            }
        }
    }




}
