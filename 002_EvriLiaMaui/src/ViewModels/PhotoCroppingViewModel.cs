/*
 * Drives a photo-cropping screen. It receives a PhotoCropModel through navigation query
 * attributes, loads the auto-oriented picture into PickedBitmap, and takes crop limits, aspect
 * presets and result options from the model. The crop rectangle arrives through CropRect, which
 * recomputes the size label and whether saving is allowed; format buttons swap the aspect preset,
 * and rotation redraws the bitmap a quarter turn. Saving encodes either the cropped region or the
 * whole picture and sends a TmPhotoCropResultMessage on CompleteMessageToken. The view model
 * registers for that same token, so the send also navigates it back; the token must be set before
 * registering, and disappearing removes the registration.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SkiaSharp;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.ViewModels;

public class PhotoCroppingViewModel : BaseViewModel
{
    #region Private members

    private readonly IMediaHelperService mediaHelperService;
    private float aspectRatio;
    string colorFormat = "";
    string completeMessageToken = "";

    SKRect cropRect;
    bool imageChanged;
    ImageFormatType imageFormatType;
    string imageInfo = "";
    /// <summary>
    /// Minimum crop width and height in pixels that EnableDisableSave requires before IsValid
    /// becomes true; taken from the model, then from the chosen aspect preset.
    /// </summary>
    int minHeightSaveEnable;
    int minWithSaveEnable;
    SKBitmap pickedBitmap;
    /// <summary>
    /// Recommended size values; in this code they only feed the RecImageInfo label.
    /// </summary>
    int recHeightSaveEnable;
    SKRect rectSelected;
    int recWithSaveEnable;
    bool returnCoordinates;
    bool showImageFormatPickers;
    bool showSizeLabels;
    bool spinnerOn;
    bool returnByteCropedArea;
    /// <summary>
    /// JPEG quality passed to Encode, used only when the whole picture is returned; the model's
    /// Compression replaces this default of 80.
    /// </summary>
    int Compression = 80;

    #endregion

    #region Constructor

    public PhotoCroppingViewModel(
        IMediaHelperService mediaHelperService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) :
        base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.mediaHelperService = mediaHelperService;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each read of a command property builds a new command object; the view keeps whichever
    /// instance it bound.
    /// </summary>
    public ICommand CancelCommand =>
        new Command(async () => await Cancel());

    public ICommand SaveCommand =>
        new Command(async () => await SaveCommandAsync());

    /// <summary>
    /// The string parameter selects the direction in RotateBitmap: "90" turns by +90, and any other
    /// value or null turns by -90.
    /// </summary>
    public ICommand RotatePhotoCommand =>
        new RelayCommand<string>(async arg => await RotateBitmap(arg));

    public ICommand ImageFormatCommand =>
        new Command(ImageFormatAsync);

    #endregion

    #region support properties

    /// <summary>
    /// Fixed to JPEG and used only by the whole-picture branch of SaveCommandAsync; the cropped
    /// branches call the parameterless Encode.
    /// </summary>
    private SKEncodedImageFormat ImageFormat => SKEncodedImageFormat.Jpeg;

    /// <summary>
    /// A positive value makes SaveCommandAsync pass the cropped bitmap to TmSkiaSharpHelper.Resize;
    /// zero or less keeps the crop at its native size.
    /// </summary>
    private float MaxHeightOrWidth { get; set; }

    private SKSamplingOptions FilterQuality { get; set; }

    private AspectModel AspectSquare { get; set; }

    private AspectModel AspectPortrait { get; set; }

    private AspectModel AspectLandscape { get; set; }

    public AspectModel AspectFullScreen { get; set; }
    #endregion

    #region Properties

    public SKBitmap PickedBitmap
    {
        get => pickedBitmap;
        set
        {
            SetProperty(ref pickedBitmap, value);
        }
    }

    public FileResult FileResult { get; set; }

    /// <summary>
    /// Besides storing the rectangle, the setter rebuilds ImageInfo and re-checks the save limits.
    /// </summary>
    public SKRect CropRect
    {
        get => cropRect;
        set
        {
            SetProperty(ref cropRect, value);
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so a 640.5 by 480.4
            // rectangle is shown as "640x480".
            ImageInfo = Convert.ToInt32(cropRect.Size.Width) + "x" + Convert.ToInt32(cropRect.Size.Height);
            EnableDisableSave();
        }
    }

    public string ImageInfo
    {
        get => imageInfo;
        set
        {
            SetProperty(ref imageInfo, value);
        }
    }

    public string ColorFormat
    {
        get => colorFormat;
        set
        {
            SetProperty(ref colorFormat, value);
        }
    }

    /// <summary>
    /// Read-only and computed from fields, so they raise no change notifications of their own;
    /// UpdatePreview raises them after the limits change.
    /// </summary>
    public string MinImageInfo => minWithSaveEnable + "x" + minHeightSaveEnable;
    public string RecImageInfo => recWithSaveEnable + "x" + recHeightSaveEnable;

    public SKRect RectSelected
    {
        get => rectSelected;
        set
        {
            SetProperty(ref rectSelected, value);
        }
    }

    public float AspectRatio
    {
        get => aspectRatio;
        set
        {
            SetProperty(ref aspectRatio, value);
        }
    }

    public string CompleteMessageToken
    {
        get => completeMessageToken;
        set
        {
            SetProperty(ref completeMessageToken, value);
        }
    }

    public bool SpinnerOn
    {
        get => spinnerOn;
        set
        {
            SetProperty(ref spinnerOn, value);
        }
    }

    public bool ShowImageFormatPickers
    {
        get => showImageFormatPickers;
        set
        {
            SetProperty(ref showImageFormatPickers, value);
        }
    }

    public bool ShowSizeLabels
    {
        get => showSizeLabels;
        set
        {
            SetProperty(ref showSizeLabels, value);
        }
    }

    public bool ReturnCoordinates
    {
        get => returnCoordinates;
        set
        {
            SetProperty(ref returnCoordinates, value);
        }
    }

    public bool ReturnByteCropedArea
    {
        get => returnByteCropedArea;
        set
        {
            SetProperty(ref returnByteCropedArea, value);
        }
    }

    public ImageFormatType ImageFormatType
    {
        get
        {
            return imageFormatType;
        }

        set
        {
            SetProperty(ref imageFormatType, value);
        }
    }

    /// <summary>
    /// This and the eleven format-button properties after it are derived from imageFormatType and
    /// have no setter. UpdatePreview raises their change notifications, so code that changes the
    /// format must call it for the buttons to refresh.
    /// </summary>
    public Color LandscapeBackgroundColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Landscape)
            {
                return AppColors.WhiteColor;
            }

            return AppColors.TransparentColor;
        }
    }

    public Microsoft.Maui.Graphics.Color LandscapeTextColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Landscape)
            {
                return AppColors.Primary500Color;
            }

            return AppColors.WhiteColor;
        }
    }

    /// <summary>
    /// Returns one of two fixed glyph strings, depending on whether landscape is selected.
    /// </summary>
    public string LandscapeIconFont
    {
        get
        {
            if (imageFormatType == ImageFormatType.Landscape)
            {
                return "\uea0f";
            }

            return "\uea0c";
        }
    }

    public Color PortraitBackgroundColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Portrait)
            {
                return AppColors.WhiteColor;
            }

            return AppColors.TransparentColor;
        }
    }

    public Color PortraitTextColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Portrait)
            {
                return AppColors.Primary500Color;
            }

            return AppColors.WhiteColor;
        }
    }

    public string PortraitIconFont
    {
        get
        {
            if (imageFormatType == ImageFormatType.Portrait)
            {
                return "\uea0d";
            }

            return "\uea0b";
        }
    }

    public Color SquareBackgroundColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Square)
            {
                return AppColors.Beige300Color;
            }

            return AppColors.TransparentColor;
        }
    }

    public Color SquareTextColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.Square)
            {
                return AppColors.Primary500Color;
            }

            return AppColors.WhiteColor;
        }
    }

    public string SquareIconFont
    {
        get
        {
            if (imageFormatType == ImageFormatType.Square)
            {
                return "\uea0e";
            }

            return "\uea0a";
        }
    }

    public Color FullScreenBackgroundColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.FullScreen)
            {
                return AppColors.Beige300Color;
            }

            return AppColors.TransparentColor;
        }
    }

    public Color FullScreenTextColor
    {
        get
        {
            if (imageFormatType == ImageFormatType.FullScreen)
            {
                return AppColors.Primary500Color;
            }

            return AppColors.WhiteColor;
        }
    }

    public string FullScreenIconFont
    {
        get
        {
            if (imageFormatType == ImageFormatType.FullScreen)
            {
                return "\uea0e";
            }

            return "\uea0a";
        }
    }

    public bool ImageChanged
    {
        get => imageChanged;
        set
        {
            SetProperty(ref imageChanged, value);
        }
    }

    /// <summary>
    /// Reads IsValid, which EnableDisableSave updates; that method raises this property's
    /// notification after each check.
    /// </summary>
    public Color SaveTextColor
    {
        get
        {
            if (!IsValid)
            {
                return AppColors.Gray700Color;
            }

            return AppColors.WhiteColor;
        }
    }
    #endregion

    #region Lifecycle

    /// <summary>
    /// Declared async void, so callers cannot await it; any exception inside, including a failed
    /// image load, ends in the catch block and is only logged.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // An empty query changes nothing and skips the base call.
            if (query.Count > 0)
            {
                // If the query has entries but no "PhotoCropModel" key, the indexer throws and the
                // exception is logged below.
                if (query["PhotoCropModel"] is PhotoCropModel attributes)
                {
                    // Without media the screen navigates back at once, leaving every other setting
                    // untouched and skipping the base call.
                    if (attributes.Media == null)
                    {
                        await Cancel();
                        return;
                    }
                    Compression = attributes.Compression;
                    RectSelected = attributes.RectSelected;
                    AspectRatio = attributes.AspectRatio;
                    CompleteMessageToken = attributes.CompletionMessageToken;
                    ReturnCoordinates = attributes.ReturnCoordinates;
                    ReturnByteCropedArea = attributes.ReturnByteCropedArea;
                    ImageFormatType = attributes.ImageFormat;
                    ShowImageFormatPickers = attributes.ShowImageFormatPickers;
                    ShowSizeLabels = attributes.ShowSizeLabels;
                    MaxHeightOrWidth = attributes.MaxHeightOrWith;
                    FilterQuality = attributes.FilterQuality;

                    // Written straight to the fields, so nothing is re-evaluated until
                    // UpdatePreview runs below.
                    minWithSaveEnable = attributes.MinWithSaveEnable;
                    minHeightSaveEnable = attributes.MinHeightSaveEnable;

                    recWithSaveEnable = attributes.RecWithSaveEnable;
                    recHeightSaveEnable = attributes.RecHeightSaveEnable;

                    AspectLandscape = attributes.AspectLandscape;
                    AspectPortrait = attributes.AspectPortrait;
                    AspectSquare = attributes.AspectSquare;
                    AspectFullScreen = attributes.AspectFullScreen;
                    ImageChanged = attributes.SetImageChanged;
                    // Raises the notifications for the format buttons and size labels, and re-runs
                    // the save check against whatever CropRect currently holds.
                    UpdatePreview();

                    // Must come after the CompleteMessageToken assignment above, because the token
                    // is the registration key.
                    Subscribe();
                    this.FileResult = attributes.Media;
                    // The bitmap is loaded after the settings, so the checks below can compare the
                    // saved selection with its real pixel size.
                    PickedBitmap = await TmSkiaSharpHelper.AutoOrient(attributes.Media);

                    if (CompleteMessageToken == "PhotoBookPictureMessage")
                    {
                        // A saved selection that reaches past the right or bottom edge of the
                        // loaded bitmap is dropped and replaced by an empty rectangle.
                        if (RectSelected.Right > PickedBitmap.Width || RectSelected.Bottom > PickedBitmap.Height)
                        {
                            RectSelected = new SKRect(0, 0, 0, 0);
                        }

                        // With no selection and the format buttons shown, a format is picked from
                        // the picture's shape: a 3000 wide by 4000 high picture gets Portrait, and
                        // a square one gets Landscape.
                        if (RectSelected.Width == 0 && RectSelected.Height == 0 && ShowImageFormatPickers)
                        {
                            ImageFormatAsync(PickedBitmap.Height > PickedBitmap.Width ? ImageFormatType.Portrait : ImageFormatType.Landscape);
                        }
                    }
                }

                base.ApplyQueryAttributes(query);
            }
        }
        catch (Exception ex)
        {
            // Tags the logged error with the method it came from.
            var aditionalTokens = new Dictionary<string, object>
            {
                { "Info", "Error in PhotoCroppingViewModel.ApplyQueryAttributes" }
            };

            LogService.ReportError(ex, aditionalTokens);
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Compares the rounded crop size with the minimum. With limits of 800 by 600, a 799.6 by 600
    /// crop rounds to 800 by 600 and passes, while 799.4 rounds to 799 and fails. IsValid is true
    /// only when both dimensions meet their limits.
    /// </summary>
    void EnableDisableSave()
    {
        if (minWithSaveEnable <= Convert.ToInt32(cropRect.Size.Width))
        {
            if (minHeightSaveEnable <= Convert.ToInt32(cropRect.Size.Height))
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
            }
        }
        else
        {
            IsValid = false;
        }

        // SaveTextColor depends on IsValid but has no setter, so its change is raised here.
        OnPropertyChanged(nameof(SaveTextColor));
    }

    /// <summary>
    /// Called whenever imageFormatType or the size limits change, because the properties it
    /// notifies are computed and bindings would otherwise keep stale values.
    /// </summary>
    private void UpdatePreview()
    {

        OnPropertyChanged(nameof(LandscapeBackgroundColor));
        OnPropertyChanged(nameof(LandscapeTextColor));
        OnPropertyChanged(nameof(LandscapeIconFont));

        OnPropertyChanged(nameof(PortraitBackgroundColor));
        OnPropertyChanged(nameof(PortraitTextColor));
        OnPropertyChanged(nameof(PortraitIconFont));

        OnPropertyChanged(nameof(SquareBackgroundColor));
        OnPropertyChanged(nameof(SquareTextColor));
        OnPropertyChanged(nameof(SquareIconFont));

        OnPropertyChanged(nameof(FullScreenBackgroundColor));
        OnPropertyChanged(nameof(FullScreenTextColor));
        OnPropertyChanged(nameof(FullScreenIconFont));
        OnPropertyChanged(nameof(MinImageInfo));
        OnPropertyChanged(nameof(RecImageInfo));

        EnableDisableSave();
    }

    /// <summary>
    /// Used as the ImageFormatCommand handler and also called directly from code. The parameter
    /// must be a boxed ImageFormatType, since it is cast without a check.
    /// </summary>
    private void ImageFormatAsync(object e)
    {
        // IsLoading works as a re-entry guard, so a second tap during a switch is ignored.
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;

        ImageFormatType = (ImageFormatType)e;
        // Any earlier selection is discarded, because it was made for another aspect.
        RectSelected = new SKRect(0, 0, 0, 0);

        // Each case copies the aspect ratio and size limits from the matching preset; if that
        // preset is null, the previous ratio and limits stay in effect.
        switch (ImageFormatType)
        {
            case ImageFormatType.Landscape:
                if (AspectLandscape != null)
                {
                    AspectRatio = AspectLandscape.AspectRatio;
                    minWithSaveEnable = AspectLandscape.MinWithSaveEnable;
                    minHeightSaveEnable = AspectLandscape.MinHeightSaveEnable;
                    recWithSaveEnable = AspectLandscape.RecWithSaveEnable;
                    recHeightSaveEnable = AspectLandscape.RecHeightSaveEnable;
                }
                break;
            case ImageFormatType.Portrait:
                if (AspectPortrait != null)
                {
                    AspectRatio = AspectPortrait.AspectRatio;
                    minWithSaveEnable = AspectPortrait.MinWithSaveEnable;

                    minHeightSaveEnable = AspectPortrait.MinHeightSaveEnable;

                    recWithSaveEnable = AspectPortrait.RecWithSaveEnable;

                    recHeightSaveEnable = AspectPortrait.RecHeightSaveEnable;
                }
                break;
            case ImageFormatType.Square:
                if (AspectSquare != null)
                {
                    AspectRatio = AspectSquare.AspectRatio;
                    minWithSaveEnable = AspectSquare.MinWithSaveEnable;
                    minHeightSaveEnable = AspectSquare.MinHeightSaveEnable;
                    recWithSaveEnable = AspectSquare.RecWithSaveEnable;
                    recHeightSaveEnable = AspectSquare.RecHeightSaveEnable;
                }
                break;
            case ImageFormatType.FullScreen:
                if (AspectFullScreen != null)
                {
                    AspectRatio = AspectFullScreen.AspectRatio;
                    minWithSaveEnable = AspectFullScreen.MinWithSaveEnable;
                    minHeightSaveEnable = AspectFullScreen.MinHeightSaveEnable;
                    recWithSaveEnable = AspectFullScreen.RecWithSaveEnable;
                    recHeightSaveEnable = AspectFullScreen.RecHeightSaveEnable;
                }
                break;
        }


        UpdatePreview();
        IsLoading = false;
    }

    /// <summary>
    /// Rotates the picture a quarter turn into a new bitmap with width and height swapped, then
    /// re-applies the current format so the old selection is cleared.
    /// </summary>
    private async Task RotateBitmap(string arg)
    {
        // SpinnerOn doubles as a busy flag, so a rotation is ignored while another rotation or a
        // save is running.
        if (SpinnerOn || PickedBitmap == null)
            return;

        var degreesRotation = arg == null ? -90 : arg.Equals("90") ? 90 : -90;

        SpinnerOn = true;
        // Waits half a second after showing the spinner, before the synchronous drawing work
        // below.
        await Task.Delay(500);
        var bitmap = new SKBitmap(PickedBitmap.Height, PickedBitmap.Width);

        using (var surface = new SKCanvas(bitmap))
        {
            // Rotating about the origin moves the picture off the canvas, and the translation
            // brings it back. For a 400 wide by 300 high picture the new bitmap is 300 by 400.
            // Turning +90 maps the old bottom-left corner (0, 300) to (-300, 0), and translating
            // by the new width of 300 moves it to (0, 0). For -90 the shift uses the new height
            // instead.
            if (Math.Abs(degreesRotation - 90) < 0.1)
            {
                surface.Translate(bitmap.Width, 0);
            }
            else
            {
                surface.Translate(0, bitmap.Height);
            }

            surface.RotateDegrees(degreesRotation);
            surface.DrawBitmap(PickedBitmap, 0, 0);
        }

        // Replacing PickedBitmap goes through SetProperty, which notifies bindings of the rotated
        // picture.
        PickedBitmap = bitmap;

        // Re-applies the current format, which resets RectSelected and re-runs the save check for
        // the rotated image.
        ImageFormatAsync(ImageFormatType);
        // Marks the picture as altered, so a result sent with coordinates carries ImageChanged.
        ImageChanged = true;
        SpinnerOn = false;
    }

    /// <summary>
    /// Builds a PhotoCropResult and sends it on CompleteMessageToken. After a successful send the
    /// spinner stays on; OnDisappearingAsync turns it off.
    /// </summary>
    private async Task SaveCommandAsync()
    {
        try
        {
            SpinnerOn = true;
            // Gives the spinner a moment to appear before the encoding work runs.
            await Task.Delay(100);
            // With ReturnCoordinates, the result carries the crop rectangle, the chosen format,
            // ImageChanged and the source file alongside the image bytes.
            if (ReturnCoordinates)
            {
                var result = new PhotoCropResult
                {
                    Left = CropRect.Left,
                    Top = CropRect.Top,
                    Right = CropRect.Right,
                    Bottom = CropRect.Bottom,
                    Width = CropRect.Width,
                    Height = CropRect.Height,
                    ImageFormat = ImageFormatType,
                    ImageChanged = ImageChanged,
                    FileResult = FileResult,
                };

                // ReturnByteCropedArea chooses between encoding only the cropped region and
                // encoding the whole picture.
                if (ReturnByteCropedArea)
                {
                    // The size is truncated to whole pixels. Drawing the source rectangle into a
                    // destination of the same size copies the region one to one, so a crop of
                    // (100, 50, 740, 530) yields a 640 by 480 bitmap.
                    var bitmap = new SKBitmap((int)CropRect.Width, (int)CropRect.Height);
                    var rectDest = new SKRect(0, 0, CropRect.Width, CropRect.Height);
                    var rectSource = new SKRect(CropRect.Left, CropRect.Top, CropRect.Right, CropRect.Bottom);

                    using (var surface = new SKCanvas(bitmap))
                    {
                        surface.DrawBitmap(PickedBitmap, rectSource, rectDest);
                    }

                    if (MaxHeightOrWidth > 0)
                    {
                        bitmap = TmSkiaSharpHelper.Resize(bitmap, FilterQuality, MaxHeightOrWidth, false);
                    }

                    var croppedImage = SKImage.FromBitmap(bitmap);
                    var croppedData = croppedImage.Encode();
                    var croppedStream = croppedData.AsStream();
                    result.ByteArray = ReadFully(croppedStream);
                }
                else
                {
                    // The whole picture, rotation included, is encoded with ImageFormat at the
                    // Compression quality; in this case the crop is conveyed only by the
                    // coordinates.
                    var origImage = SKImage.FromBitmap(PickedBitmap);
                    var origData = origImage.Encode(ImageFormat, Compression);
                    var origStream = origData.AsStream();
                    result.ByteArray = ReadFully(origStream);
                }

                // This view model registered for the same token in Subscribe, so it receives the
                // message too and navigates back.
                WeakReferenceMessenger.Default.Send(new TmPhotoCropResultMessage(result), CompleteMessageToken);
                // This return leaves the method before DeletePathTempPictures, so temporary
                // pictures are deleted only on the path below.
                return;
            }
            else
            {
                // Same crop and optional resize as the branch above; this result carries only the
                // image bytes, the format and the source file.
                var bitmap = new SKBitmap((int)CropRect.Width, (int)CropRect.Height);
                var rectDest = new SKRect(0, 0, CropRect.Width, CropRect.Height);
                var rectSource = new SKRect(CropRect.Left, CropRect.Top, CropRect.Right, CropRect.Bottom);

                using (var surface = new SKCanvas(bitmap))
                {
                    surface.DrawBitmap(PickedBitmap, rectSource, rectDest);
                }

                if (MaxHeightOrWidth > 0)
                {
                    bitmap = TmSkiaSharpHelper.Resize(bitmap, FilterQuality, MaxHeightOrWidth, false);
                }

                var result = new PhotoCropResult
                {
                    ImageFormat = ImageFormatType
                };

                var croppedImage = SKImage.FromBitmap(bitmap);
                var croppedData = croppedImage.Encode();
                var croppedStream = croppedData.AsStream();
                result.ByteArray = ReadFully(croppedStream);

                result.FileResult = FileResult;

                WeakReferenceMessenger.Default.Send(new TmPhotoCropResultMessage(result), CompleteMessageToken);
            }

            mediaHelperService.DeletePathTempPictures();
        }
        catch (Exception e)
        {
            // On any failure the spinner is turned off so the screen can be used again, and the
            // exception message is shown in an alert.
            LogService.ReportError(e, "PhotoCroppingViewModel SaveCommandAsync");
            SpinnerOn = false;
            await DialogService.ShowAlertAsync(e.Message, "Error", TmResources.Ok);
        }
    }

    /// <summary>
    /// Copies from the stream's current position to its end into memory and returns the bytes.
    /// </summary>
    public static byte[] ReadFully(Stream input)
    {
        using var ms = new MemoryStream();
        input.CopyTo(ms);
        return ms.ToArray();
    }

    private async Task Cancel()
    {
        await GoBack();
    }

    /// <summary>
    /// Registers under CompleteMessageToken, so the result message navigates this screen back
    /// whether it was sent here or elsewhere.
    /// </summary>
    void Subscribe()
    {
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, CompleteMessageToken, async (r, m) =>
        {
            await GoBack();
        });
    }

    /// <summary>
    /// Registration on the first appearance is left to ApplyQueryAttributes; later appearances
    /// register again because OnDisappearingAsync removed the registration.
    /// </summary>
    public override void OnAppearing()
    {
        if (!FirstTimeAppearing)
        {
            Subscribe();
        }

        base.OnAppearing();
    }

    /// <summary>
    /// Turns the spinner off and removes the token registration; any exception from Unregister is
    /// ignored, so the base disappearing logic still runs.
    /// </summary>
    public override Task OnDisappearingAsync()
    {
        SpinnerOn = false;
        try
        {
            WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this, CompleteMessageToken);
        }
        catch (Exception)
        {
        }
        return base.OnDisappearingAsync();
    }
    #endregion
}
