/*
 * Builds a shareable picture for a stage, which is a background bitmap that ShareStageHelper
 * paints together with the StageShareTypeHolder data. It can then be shared, saved to the camera
 * roll or handed to the platform share service. When navigation arrives, ApplyQueryAttributes
 * downloads a black-and-white and a colored polaroid and selects the black-and-white one. The user
 * can switch between them with the three buttons, or add a photo that goes through the crop page
 * and comes back through the messenger. Every variant sets PickedPhotoBitmap and invalidates
 * SkiaCanvasView. The preview paint and the export both render PickedPhotoBitmap through the same
 * helper, so the preview and the exported image share one layout.
 */
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using SkiaSharp;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace GarriTix.ViewModels.Stage
{
    public class ComposeShareViewModel : BaseViewModel
    {
        /// <summary>
        /// Share and save both use this one cache file name, so each export overwrites the previous
        /// one.
        /// </summary>
        private const string MergedFileName = "CurrentWeek.png";
        private readonly IMediaHelperService mediaHelperService;
        private readonly ShareModel shareData;
        private readonly ShareStageHelper shareStageHelper;
        private bool _hasLoadedPhoto;
        private readonly bool _instagramStorySupport;
        private bool _isCameraVisible;
        /// <summary>
        /// Decoded copy of the last rendered export. It is set after a crop result arrives or after
        /// navigation, and ApplyQueryAttributes uses it to decide whether a photo counts as loaded.
        /// </summary>
        private SKBitmap? _mergedPhotoBitmap;
        /// <summary>
        /// The background currently shown and exported. Every paint and export reads this field,
        /// and it is set by the button handlers, by crop results and by LoadImage.
        /// </summary>
        private SKBitmap? _pickedPhotoBitmap;
        private readonly double _viewHeight;
        private readonly double _viewWidth;
        /// <summary>
        /// Decoded downloads are kept here so switching between the black-and-white and colored
        /// buttons needs no second download.
        /// </summary>
        private SKBitmap shareImageBlackAndWhite;
        private SKBitmap shareImageColored;
        /// <summary>
        /// The view assigns this canvas. The paint handler is only attached if it is set before
        /// ApplyQueryAttributes runs.
        /// </summary>
        public SKCanvasView SkiaCanvasView;
        private SelectableButton _btnBw = new();
        private SelectableButton _btnColor = new();
        private SelectableButton _btnLocal = new();
        /// <summary>
        /// Starts dimmed. HasLoadedPhoto raises it to 1, and nothing lowers it again.
        /// </summary>
        private double _buttonOpacity = 0.3;
        private string _bwImageUrl = "";
        private string _colorImageUrl = "";
        private string _shareButtonText = "";
        private StageShareTypeHolder _stageShareTypeHolder = new();


        public ComposeShareViewModel(IMediaHelperService mediaHelperService, IDialogService dialogService,

            IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
            ILogService logService, IPlatformFunctions platformFunctions) :
            base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.mediaHelperService = mediaHelperService;

            // The ShareModel holds the media returned by TakePhoto or PickPhoto until it is passed
            // to the crop page.
            shareData = new ShareModel { LastPhoto = null, ShareText = "" };

            // The preview is 90% of the screen width in device-independent units. For example, a
            // 1080 px wide display at density 3 gives 360 units, so ViewWidth is 324 and
            // ViewHeight is 324 × 1.19 = 385.56.
            ViewWidth = 0.9 * DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            // The 1.19 ratio matches the 1000×1190 offscreen surface in PaintPregnancyStage, so
            // the preview and the export keep the same shape.
            ViewHeight = ViewWidth * 1.19;

            shareStageHelper = new ShareStageHelper();

            InstagramStorySupport = ServiceHelper.GetService<IStageShareService>().InstagramSupport();

            // Crop results come back through this registration, keyed by the same token that
            // TakePhoto and PickPhoto put into PhotoCropModel. CleanUp removes it with the same
            // token.
            WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this,
                ImageCropMessageType.SharePictureMessage.ToString(),
                (_, m) =>
                {
                    // Results without bytes are ignored, and the current picture stays.
                    if (m.Value.ByteArray != null)
                    {
                        // Passing true marks the photo as loaded and hides the camera placeholder,
                        // which enables share and save.
                        UpdateBitMap(m.Value.ByteArray, true);
                        MainThread.BeginInvokeOnMainThread(() => { SkiaCanvasView?.InvalidateSurface(); });
                        // Renders the new background with its overlay and keeps a decoded copy of
                        // the PNG in MergedPhotoBitmap.
                        var data = CreatePhotoWithOverlay();

                        if (data != null)
                        {
                            MergedPhotoBitmap = SKBitmap.Decode(data);
                            data.Dispose();
                        }
                    }
                });
        }

        public ICommand CloseCommand => new Command(async void () => await CloseAsync());

        public SelectableButton BtnBw
        {
            get => _btnBw;
            set => SetProperty(ref _btnBw, value);
        }

        public SelectableButton BtnColor
        {
            get => _btnColor;
            set => SetProperty(ref _btnColor, value);
        }

        public SelectableButton BtnLocal
        {
            get => _btnLocal;
            set => SetProperty(ref _btnLocal, value);
        }

        public ICommand ChoosePictureBwCommand => new Command(ChoosePictureBw);
        public ICommand ChoosePictureColorCommand => new Command(ChoosePictureColor);
        public ICommand ChoosePictureLocalCommand => new Command(ChoosePictureLocal);

        /// <summary>
        /// Once true, the setter raises ButtonOpacity to 1. Setting it back to false does not dim
        /// the buttons again.
        /// </summary>
        public bool HasLoadedPhoto
        {
            get => _hasLoadedPhoto;
            set
            {
                SetProperty(ref _hasLoadedPhoto, value);
                if (_hasLoadedPhoto) ButtonOpacity = 1;
            }
        }

        private bool InstagramStorySupport
        {
            get => _instagramStorySupport;
            init => SetProperty(ref _instagramStorySupport, value);
        }

        public bool IsCameraVisible
        {
            get => _isCameraVisible;
            set => SetProperty(ref _isCameraVisible, value);
        }

        public double ButtonOpacity
        {
            get => _buttonOpacity;
            set => SetProperty(ref _buttonOpacity, value);
        }

        private SKBitmap? PickedPhotoBitmap
        {
            get => _pickedPhotoBitmap;
            set => SetProperty(ref _pickedPhotoBitmap, value);
        }

        private SKBitmap? MergedPhotoBitmap
        {
            get => _mergedPhotoBitmap;
            set => SetProperty(ref _mergedPhotoBitmap, value);
        }

        public string ShareButtonText
        {
            get => _shareButtonText;
            set => SetProperty(ref _shareButtonText, value);
        }

        public string BwImageUrl
        {
            get => _bwImageUrl;
            set => SetProperty(ref _bwImageUrl, value);
        }

        public string ColorImageUrl
        {
            get => _colorImageUrl;
            set => SetProperty(ref _colorImageUrl, value);
        }

        public double ViewWidth
        {
            get => _viewWidth;
            init => SetProperty(ref _viewWidth, value);
        }

        public double ViewHeight
        {
            get => _viewHeight;
            init => SetProperty(ref _viewHeight, value);
        }


        public StageShareTypeHolder StageShareTypeHolder
        {
            get => _stageShareTypeHolder;
            set => SetProperty(ref _stageShareTypeHolder, value);
        }

        public ICommand AddPictureCommand => new Command(async void () => await ExecuteAddPhotoCommand());

        public ICommand SharePhotoCommand => new Command(async void () => await ExecuteSharePhotoCommand());

        public ICommand SavePhotoCommand => new Command(async void () => await ExecuteSavePhotoToCameraRoll());
        public ICommand ShareVideoCommand => new Command(async void () => await ExecuteShareVideoCommand());

        public ICommand SharePolaroidCommand => new Command(ExecuteSharePolaroidCommand);


        private async Task CloseAsync()
        {
            await GoBack();
        }

        /// <summary>
        /// Marks only the black-and-white button as selected and shows the downloaded image. If
        /// that download failed, the previous picture stays in PickedPhotoBitmap.
        /// </summary>
        private void ChoosePictureBw()
        {
            BtnBw.Selected = true;
            BtnColor.Selected = false;
            BtnLocal.Selected = false;
            if (shareImageBlackAndWhite != null) PickedPhotoBitmap = shareImageBlackAndWhite;
            MainThread.BeginInvokeOnMainThread(() => { SkiaCanvasView?.InvalidateSurface(); });
            IsCameraVisible = false;
        }

        /// <summary>
        /// Same as ChoosePictureBw, but for the colored download.
        /// </summary>
        private void ChoosePictureColor()
        {
            BtnBw.Selected = false;
            BtnColor.Selected = true;
            BtnLocal.Selected = false;
            if (shareImageColored != null) PickedPhotoBitmap = shareImageColored;
            MainThread.BeginInvokeOnMainThread(() => { SkiaCanvasView?.InvalidateSurface(); });
            IsCameraVisible = false;
        }

        /// <summary>
        /// The embedded image is loaded only when switching to this button, so tapping it again
        /// does not replace a photo the user has added. The canvas is repainted in either case.
        /// </summary>
        private void ChoosePictureLocal()
        {
            if (!BtnLocal.Selected)
            {
                BtnBw.Selected = false;
                BtnColor.Selected = false;
                BtnLocal.Selected = true;
                // Passing false leaves HasLoadedPhoto unchanged, so the embedded placeholder alone
                // does not enable share and save. LoadImage is started without being awaited.
                LoadImage("d", false);
                IsCameraVisible = true;
            }

            MainThread.BeginInvokeOnMainThread(() => { SkiaCanvasView?.InvalidateSurface(); });
        }

        /// <summary>
        /// Undoes the paint subscription and the messenger registration made by this view model
        /// before the base cleanup runs.
        /// </summary>
        public override void CleanUp()
        {
            if (SkiaCanvasView != null)
                SkiaCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this,
                ImageCropMessageType.SharePictureMessage.ToString());
            base.CleanUp();
        }

        /// <summary>
        /// An empty query does nothing. Otherwise the holder is read from the
        /// "StageShareTypeHolder" key, and each polaroid is downloaded only when its URL is
        /// non-empty.
        /// </summary>
        public override async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                IsLoading = true;
                try
                {
                    using var fileHelper = new ImageDownloader();
                    StageShareTypeHolder = (StageShareTypeHolder)query["StageShareTypeHolder"]!;
                    if (StageShareTypeHolder.PolaroidUrlBlackAndWhite != "")
                    {
                        var arr = await fileHelper.DownloadImage(StageShareTypeHolder.PolaroidUrlBlackAndWhite);
                        shareImageBlackAndWhite = SKBitmap.Decode(arr);
                        BwImageUrl = StageShareTypeHolder.PolaroidUrlBlackAndWhite;
                    }

                    if (StageShareTypeHolder.PolaroidUrlColored != "")
                    {
                        var arr = await fileHelper.DownloadImage(StageShareTypeHolder.PolaroidUrlColored);
                        shareImageColored = SKBitmap.Decode(arr);
                    }
                }
                catch (Exception e)
                {
                    LogService.ReportError(e, "ComposeShareViewModel error download Images");
                    await DialogService.ShowAlertAsync($"Error while download Images {e.Message}",
                        AppResources.GarriTix, AppResources.Ok);
                }

                if (SkiaCanvasView != null)
                    SkiaCanvasView.PaintSurface += OnCanvasViewPaintSurface;
                ColorImageUrl = StageShareTypeHolder.PolaroidUrlColored;
                // Black-and-white is the default selection. If that image is missing,
                // PickedPhotoBitmap stays null, no merged bitmap is produced, and HasLoadedPhoto
                // stays false.
                ChoosePictureBw();
                var data = CreatePhotoWithOverlay();
                if (data != null) MergedPhotoBitmap = SKBitmap.Decode(data); 
                if (MergedPhotoBitmap != null)
                {
                    HasLoadedPhoto = true;
                    IsCameraVisible = false;
                }

                ShareButtonText = AppResources.Share;
                MainThread.BeginInvokeOnMainThread(() => { SkiaCanvasView?.InvalidateSurface(); });
                IsLoading = false;
                base.ApplyQueryAttributes(query);
            }
        }

        /// <summary>
        /// Clears the whole surface first so that a previous background does not show through. The
        /// helper receives the preview size in units and the surface size in pixels, so it can
        /// scale the layout. Nothing is drawn until a background exists.
        /// </summary>
        private void OnCanvasViewPaintSurface(object? sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            canvas.Clear();
            if (PickedPhotoBitmap != null)
                shareStageHelper.PaintPregnancyStage(canvas, (float)ViewWidth, (float)ViewHeight, info.Width, info.Height,
                    StageShareTypeHolder, PickedPhotoBitmap);
        }

        /// <summary>
        /// Download and share errors are only logged. The user sees no dialog.
        /// </summary>
        private async Task ExecuteShareVideoCommand()
        {
            try
            {
                using var fileHelper = new ImageDownloader();
                var arr = await fileHelper.DownloadImage(StageShareTypeHolder.VideoUrl);
                ServiceHelper.GetService<IStageShareService>().ShareVideo(arr);
            }
            catch (Exception e)
            {
                LogService.ReportError(e, "ComposeShareViewModel error share video");
            }
        }

        /// <summary>
        /// Renders the current background at 1000×1190, encodes it and hands the bytes to the
        /// platform share service. Nothing happens without a background.
        /// </summary>
        private void ExecuteSharePolaroidCommand()
        {
            if (PickedPhotoBitmap != null)
            {
                var arr = PaintPregnancyStage(PickedPhotoBitmap).Encode().ToArray();
                ServiceHelper.GetService<IStageShareService>().SharePolaroid(arr);
            }
        }

        /// <summary>
        /// The action sheet result sets ShareType to Photo for the take-photo option, and to
        /// Library for any other non-cancel answer. Both paths end on the crop page.
        /// </summary>
        private async Task ExecuteAddPhotoCommand()
        {
            var result = await DialogService.ShowActionSheetAsync(MediaAction.SharePhoto, MediaAction.Cancel,
                null,
                MediaAction.TakePhoto,
                MediaAction.PickFromAlbum);
            if (result != MediaAction.Cancel && !string.IsNullOrEmpty(result))
            {
                StageShareTypeHolder.ShareType = result == MediaAction.TakePhoto
                    ? StageShareType.Photo
                    : StageShareType.Library;
                if (StageShareTypeHolder.ShareType == StageShareType.Photo)
                    await TakePhoto();
                else
                    await PickPhoto();
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Any state other than black-and-white or color, including no selection, is reported as
        /// "Local".
        /// </summary>
        private string ShareTypeParam()
        {
            if (BtnBw.Selected) return "BlackAndWhite";
            return BtnColor.Selected ? "Color" : "Local";
        }

        /// <summary>
        /// The action sheet is shown only when the platform reports Instagram story support.
        /// Otherwise the system share sheet opens directly.
        /// </summary>
        private async Task ExecuteSharePhotoCommand()
        {
            if (InstagramStorySupport)
            {
                var result = await DialogService.ShowActionSheetAsync(AppResources.How_Do_You_Want_To_Share,
                    MediaAction.Cancel,
                    null,
                    AppResources.InstagramStory,
                    AppResources.See_Other_Alternatives);
                if (result != MediaAction.Cancel && !string.IsNullOrEmpty(result))
                {
                    // The analytics event records which background was chosen and which action was
                    // taken. It is logged only for non-cancel answers.
                    var parameters = new Dictionary<string, object> { { "SharePictureType", ShareTypeParam() } };

                    if (result == AppResources.See_Other_Alternatives)
                    {
                        await SharePhoto();
                        parameters.Add("SharePictureAction", "NormalShare");
                    }
                    else if (result == AppResources.InstagramStory)
                    {
                        parameters.Add("SharePictureAction", "InstagramShare");
                        ExecuteSharePolaroidCommand();
                    }
                    else
                    {
                        parameters.Add("SharePictureAction", "SaveToDisk");
                        await ExecuteSavePhotoToCameraRoll();
                    }

                    AnalyticsService.LogEvent("StageCurrentWeekSharePicture", parameters);
                }
            }
            else
            {
                await SharePhoto();
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Does nothing until HasLoadedPhoto is true. The image is rendered again at this point, so
        /// the export reflects the current selection and holder data.
        /// </summary>
        private async Task SharePhoto()
        {
            Stream? outFile = null;


            if (HasLoadedPhoto)
            {
                var data = CreatePhotoWithOverlay();
                if (data != null)
                    try
                    {
                        var fileName = MergedFileName;
                        var path = Path.Combine(FileSystem.CacheDirectory, fileName);
                        // File.OpenWrite does not truncate an existing file. Deleting it first
                        // keeps a shorter new PNG from leaving old trailing bytes.
                        if (File.Exists(path))
                            File.Delete(path);

                        await using var stream =
                            outFile = File.OpenWrite(path);
                        data.SaveTo(outFile);
                        // The stream is closed before the share request so that the receiving app
                        // reads a complete file.
                        outFile.Close();

                        await Share.RequestAsync(new ShareFileRequest
                        {
                            Title = "",
                            File = new ShareFile(path)
                        });
                    }
                    catch (Exception e)
                    {
                        LogService.ReportError(e, "Error in Share stage");
                    }
                    finally
                    {
                        outFile?.Close();
                    }
            }
        }

        /// <summary>
        /// The picker runs on the main thread. A null result, such as a cancelled capture, skips
        /// the crop page.
        /// </summary>
        private async Task TakePhoto()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
                shareData.LastPhoto = await mediaHelperService.TakePhoto(DialogService));

            if (shareData.LastPhoto != null)
            {
                var model = new PhotoCropModel
                {
                    Media = shareData.LastPhoto,
                    AspectRatio = 1.0f,
                    CompletionMessageToken = ImageCropMessageType.SharePictureMessage.ToString()
                };

                await GoToAsync("PhotoCroppingView", new Dictionary<string, object>
                {
                    { "PhotoCropModel", model }
                });
            }
        }

        private async Task PickPhoto()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
                shareData.LastPhoto = await mediaHelperService.PickPhoto(DialogService));

            if (shareData.LastPhoto != null)
            {
                var model = new PhotoCropModel
                {
                    Media = shareData.LastPhoto,
                    AspectRatio = 1.0f,
                    CompletionMessageToken = ImageCropMessageType.SharePictureMessage.ToString()
                };

                await GoToAsync("PhotoCroppingView", new Dictionary<string, object>
                {
                    { "PhotoCropModel", model }
                });
            }
        }

        /// <summary>
        /// Uses the same render-and-write steps as SharePhoto, then asks the platform service to
        /// copy the cache file into the camera roll.
        /// </summary>
        private async Task ExecuteSavePhotoToCameraRoll()
        {
            Stream? outStream = null;


            if (HasLoadedPhoto)
            {
                var data = CreatePhotoWithOverlay();
                if (data != null)
                    try
                    {
                        var fileName = MergedFileName;
                        var path = Path.Combine(FileSystem.CacheDirectory, fileName);
                        if (File.Exists(path))
                            File.Delete(path);

                        await using var stream = outStream = File.OpenWrite(path);
                        data.SaveTo(outStream);
                        outStream.Close();

                        var platformFunctions = ServiceHelper.GetService<IStageShareService>();
                        platformFunctions.SaveToCameraRoll(path);

                        DialogService.ShowToast(AppResources.The_Photo_Has_Now_Been_Saved_To_The_Camera_Roll);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        await DialogService.ShowAlertAsync(
                            AppResources.The_Photo_Could_Not_Be_Saved_To_The_Camera_Roll,
                            AppResources.Photo_Not_Saved, AppResources.Ok);
                    }
                    finally
                    {
                        outStream?.Close();
                    }
            }
        }

        /// <summary>
        /// Decode failures are only written to the debug console, and the current picture remains.
        /// When enableShare is false, only the bitmap changes.
        /// </summary>
        private void UpdateBitMap(byte[] ba, bool enableShare = true)
        {
            try
            {
                var bitMap = SKBitmap.Decode(ba);
                PickedPhotoBitmap = bitMap;
                if (enableShare)
                {
                    HasLoadedPhoto = true;
                    IsCameraVisible = false;
                }
            }
            catch (Exception ex)
            {
                LogService.ConsoleWriteLineDebug(ex.Message);
            }
        }

        /// <summary>
        /// Returns null when no background is picked. Otherwise it returns the encoded overlay
        /// image, which is PNG, the default of SKImage.Encode.
        /// </summary>
        private SKData? CreatePhotoWithOverlay()
        {
            if (PickedPhotoBitmap != null) return PaintPregnancyStage(PickedPhotoBitmap).Encode();
            return null;
        }


        /// <summary>
        /// Draws at a fixed 1000×1190 pixels, whatever the screen size. The helper gets the preview
        /// size as well as the pixel size, so the export matches the on-screen layout.
        /// </summary>
        private SKImage PaintPregnancyStage(SKBitmap bgImg)
        {
            using var surface = SKSurface.Create(new SKImageInfo(1000, 1190));

            var canvas = surface.Canvas;
            // A transparent clear means any area the helper leaves unpainted stays transparent in
            // the exported PNG.
            canvas.Clear(SKColors.Transparent);

            shareStageHelper.PaintPregnancyStage(canvas, (float)ViewWidth, (float)ViewHeight, 1000f, 1190f,
                StageShareTypeHolder, bgImg);

            // The snapshot is taken before the surface is disposed at the end of the method.
            return surface.Snapshot();
        }

        /// <summary>
        /// Copies the whole stream into memory, because SKBitmap.Decode here takes a byte array.
        /// </summary>
        private static byte[] ReadFully(Stream input)
        {
            using var memoryStream = new MemoryStream();
            input.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }


        /// <summary>
        /// The resource name is built from the passed suffix. If no embedded resource has that
        /// name, the stream is null and the current picture is left unchanged.
        /// </summary>
        private async Task LoadImage(string polaroid, bool enableShare = true)
        {
            var ressourceSring = $"GarriTix.Resources.EmbeddedImages.polaroid_{polaroid}.png";
            var assembly = GetType().GetTypeInfo().Assembly;

            var stream = assembly.GetManifestResourceStream(ressourceSring);
            if (stream != null)
            {
                var ba = ReadFully(stream);

                UpdateBitMap(ba, enableShare);
                await stream.DisposeAsync();
            }

            await Task.FromResult(true);
        }

        #region Nested type: SelectableButton

        /// <summary>
        /// Button state for the three background choices. Only Selected drives the look, and the
        /// default colors match the unselected appearance.
        /// </summary>
        public class SelectableButton : ObservableObject
        {
            private Color _frameBackgroundColor = AppColors.Gray100Color;
            private Color _textColor = AppColors.Primary500Color;
            private bool _selected;

            public Color TextColor
            {
                get => _textColor;
                set => SetProperty(ref _textColor, value);
            }

            public Color FrameBackgroundColor
            {
                get => _frameBackgroundColor;
                set => SetProperty(ref _frameBackgroundColor, value);
            }

            public bool Selected
            {
                get => _selected;
                // Each assignment resets both colors, even when the value does not change, so the
                // colors always follow Selected.
                set
                {
                    SetProperty(ref _selected, value);
                    if (_selected)
                    {
                        TextColor = AppColors.WhiteColor;
                        FrameBackgroundColor = AppColors.Primary500Color;
                    }
                    else
                    {
                        TextColor = AppColors.Primary500Color;
                        FrameBackgroundColor = AppColors.Gray100Color;
                    }
                }
            }
        }

        #endregion
    }
}
