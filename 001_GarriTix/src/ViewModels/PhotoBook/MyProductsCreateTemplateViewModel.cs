/*
 * Runs a step-by-step wizard that creates a photo book or a name-tag product and then uploads the
 * chosen images page by page. ApplyQueryAttributes builds the list of steps from the product type.
 * TemplateNext then moves through them, with TemplateValidateStep deciding whether the next button
 * is enabled. For photo books, CreatePhotoBook creates the book on the server.
 * UploadSelectedImagesForPages then sends the cover and each selected image through
 * SaveImageToPhotobookPage. The upload's progress is kept in the fields pageIndex, imageNr and
 * uploadPhotobookPageState, so when the app sleeps it can pause between images and continue from
 * the next page when it resumes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel;
using NativeMedia;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Task = System.Threading.Tasks.Task;

namespace GarriTix.ViewModels.PhotoBook;

public class MyProductsCreateTemplateViewModel : TemplateBaseViewModel
{
    private readonly IClubAppPhotoBooks _clubAppPhotoBook;
    private readonly IPdfGeneratorService _pdfGeneratorService;
    /// <summary>
    /// Index into the created book's Pages for the next image to upload; the selected photos fill
    /// pages from index 1, since index 0 is reset to take the cover when one was chosen.
    /// </summary>
    private int pageIndex = 1;
    /// <summary>
    /// One-based counter of images processed so far, shown in the progress text and used as the
    /// numerator of the progress percent.
    /// </summary>
    private int imageNr = 1;
    private string mediaPath = BramezoGlobals.PrivMediaFolder();
    /// <summary>
    /// Collects per-page upload failures as "page text:message" lines; shown once after the loop
    /// and then cleared.
    /// </summary>
    private string errors = string.Empty;
    /// <summary>
    /// The book returned by AddPhotoBook; the upload loop writes into its Pages and later reloads
    /// the book by its PhotoBookId.
    /// </summary>
    private Result<PhotoBookV2> resultCreateBook;
    /// <summary>
    /// Starts as NotStarted so the cover is uploaded only once; set to Started before the page loop
    /// so the sleep and resume handlers know an upload can be paused or continued.
    /// </summary>
    private UploadPhotobookImagesState uploadPhotobookPageState;
    /// <summary>
    /// Set by the sleep handler and checked between images; when true the upload loop returns
    /// early, keeping pageIndex and imageNr for the resume.
    /// </summary>
    private bool pauseUploadPageImage;
    /// <summary>
    /// Holds the running upload so the resume handler starts a new one only when none is still in
    /// progress.
    /// </summary>
    private Task? uploadPagesTask;

    public ICommand PhotobookTypeSwitchCommand => new RelayCommand(() => { PhotobookTypeSwitchAsync(); });
    public ICommand PickImagesCommand => new RelayCommand<SelectImagesTemplateModel>(async e => { await PickImages(e); });

    private Grid templateViewBaseGrid;
    private int totalImages;

    /// <summary>
    /// Setting the grid hands any SKCanvasView found among its children to the product-name step
    /// model so that step can draw on it; if several canvases are present, the last one found is
    /// kept.
    /// </summary>
    public Grid TemplateViewBaseGrid
    {
        get => templateViewBaseGrid;
        set
        {
            SetProperty(ref templateViewBaseGrid, value);
            if (templateViewBaseGrid != null)
            {
                foreach (var child in templateViewBaseGrid.Children)
                {
                    if (child.GetType() == typeof(SKCanvasView))
                    {
                        var tmpProduktName = GetTemplate(TemplateTypes.GiftPhotoText)?.Item as ProductNameTemplateModel;
                        if (tmpProduktName != null)
                        {
                            tmpProduktName.SkiaCanvasView = child as SKCanvasView;
                        }
                    }
                }
            }
        }
    }

    public MyProductsCreateTemplateViewModel(IClubAppPhotoBooks clubAppPhotoBook,
        IPdfGeneratorService pdfGeneratorService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService,
        analyticsService,
        internetConnectionHelper,
        logService,
        platformFunctions)
    {
        _clubAppPhotoBook = clubAppPhotoBook;
        _pdfGeneratorService = pdfGeneratorService;
        IsValid = false;
        uploadPhotobookPageState = UploadPhotobookImagesState.NotStarted;
        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type, so any earlier registration is removed first.
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        // On app sleep, a pause is requested only once the page upload has reached the Started
        // state; a sleep during cover upload does not set the flag.
        WeakReferenceMessenger.Default.Register<TsAppSleepMessage>(this, (_, _) =>
        {
            LogService.ConsoleWriteLineDebug("TsAppSleepMessage");

            if ((uploadPhotobookPageState == UploadPhotobookImagesState.Started) &&
                uploadPhotobookPageState == UploadPhotobookImagesState.Started)
            {
                pauseUploadPageImage = true;
            }
        });
        WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
        // On resume after a requested pause, the flag is cleared and the upload is restarted;
        // because the state is already Started, the cover is skipped and the loop continues from
        // the saved pageIndex.
        WeakReferenceMessenger.Default.Register<TsAppResumeMessage>(this, async (_, _) =>
        {
            LogService.ConsoleWriteLineDebug("TsAppResumeMessage");

            if ((uploadPhotobookPageState == UploadPhotobookImagesState.Started) &&
                pauseUploadPageImage && uploadPhotobookPageState == UploadPhotobookImagesState.Started)
            {
                pauseUploadPageImage = false;
                if (uploadPagesTask == null || uploadPagesTask.IsCompleted)
                {
                    uploadPagesTask = UploadSelectedImagesForPages();
                    await uploadPagesTask;
                }
            }
        });
    }

    /// <summary>
    /// Stops the sleep and resume handlers before dropping the product-name model, the created book
    /// and all steps, then lets the base class clean up.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);

        if (GetTemplate(TemplateTypes.GiftPhotoText)?.Item is ProductNameTemplateModel tmpProduktName)
        {
            tmpProduktName.CleanUp();
        }
        resultCreateBook = null;
        Templates.Clear();
        base.CleanUp();
    }

    /// <summary>
    /// Sets IsValid for the current step before the base validation runs: the book-type step needs
    /// one of its two type flags, the title step needs a non-empty cover title, and the name-tag
    /// step is always valid.
    /// </summary>
    protected override bool TemplateValidateStep()
    {
        if (SelectedTemplateType == null)
        {
            return base.TemplateValidateStep();
        }

        switch (SelectedTemplateType.TemplateType)
        {
            case TemplateTypes.PhotobookType:
                var tmpBook = (PhotobookTypeTemplateModel)SelectedTemplateType.Item;
                IsValid = tmpBook.EmptyPhotobook || tmpBook.MyFirstYearPhotobook;
                break;
            case TemplateTypes.GiftPhotoText:
                var tmpProductName = (ProductNameTemplateModel)SelectedTemplateType.Item;
                IsValid = !string.IsNullOrEmpty(tmpProductName.PhotoBookPageCover.Title);
                // The canvas redraw runs on the main thread; a refresh type of None or below is
                // raised to Text so the invalidation actually redraws the title.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (tmpProductName.SkiaCanvasView != null)
                    {
                        if (tmpProductName.PhotoBookPageCover.RefreshType <= RefreshCanvasContentType.None)
                        {
                            tmpProductName.PhotoBookPageCover.RefreshType = RefreshCanvasContentType.Text;
                        }

                        tmpProductName.SkiaCanvasView.InvalidateSurface();
                    }
                });

                break;
            case TemplateTypes.NameTags:
                IsValid = true;
                break;
        }

        return base.TemplateValidateStep();
    }

    /// <summary>
    /// Header text per step; the CreatePhotobook step shows no title.
    /// </summary>
    public override string StepTitle
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch (SelectedTemplateType.TemplateType)
                {
                    case TemplateTypes.PhotobookType:
                    case TemplateTypes.GiftPhotoText:
                        return AppResources.Create_Photo_Book;
                    case TemplateTypes.SelectImages:
                        return AppResources.Select_Images;
                    case TemplateTypes.CreatePhotobook:
                        return "";
                    case TemplateTypes.NameTags:
                        return AppResources.Name_Tags;
                }
            }

            return AppResources.Continue;
        }
    }

    public override string NextButtonTitle
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch (SelectedTemplateType.TemplateType)
                {
                    case TemplateTypes.PhotobookType:
                    case TemplateTypes.GiftPhotoText:
                        return AppResources.Continue;
                    case TemplateTypes.SelectImages:
                        return AppResources.Save;
                }
            }

            return AppResources.Continue;
        }
    }

    /// <summary>
    /// Back and next are hidden on the CreatePhotobook step, which shows upload progress and
    /// navigates away on its own.
    /// </summary>
    public override bool ShowBackButton
    {
        get
        {
            if (SelectedTemplateType != null && SelectedTemplateType.TemplateType == TemplateTypes.CreatePhotobook)
            {
                return false;
            }

            return true;
        }
    }

    public override bool ShowNextButton
    {
        get
        {
            if (SelectedTemplateType != null && SelectedTemplateType.TemplateType == TemplateTypes.CreatePhotobook)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Expects the query to contain a PhotoBookV2 under that key; the cast throws if it is missing
    /// or of another type, and an empty query leaves the wizard without steps.
    /// </summary>
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            var tmpPhotoBook = (PhotoBookV2)query["PhotoBookV2"];

            // Photo books get four steps in this fixed order, which TemplateNext relies on; any
            // other product type gets the single name-tag step, validated at once so it can be
            // confirmed immediately.
            if (tmpPhotoBook.ProductType == ProductType.Photobook)
            {
                Templates.Add(new TemplateObject(new PhotobookTypeTemplateModel()));
                Templates.Add(new TemplateObject(new ProductNameTemplateModel()));
                Templates.Add(new TemplateObject(new SelectImagesTemplateModel()));
                Templates.Add(new TemplateObject(new CreatePhotobookTemplateModel()));

                SelectedTemplateType = Templates[0];
            }
            else // Name Tags
            {
                Templates.Add(new TemplateObject(new CreateNameTagsTemplateModel(tmpPhotoBook)));
                SelectedTemplateType = Templates[0];
                TemplateValidateStep();
            }


            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    /// After going back, a return to the title step forces a full canvas refresh so the cover is
    /// redrawn completely, then the step is revalidated.
    /// </summary>
    protected override async Task<bool> TemplateGoBack(bool swipe)
    {
        var ok = await base.TemplateGoBack(swipe);
        if (SelectedTemplateType != null && SelectedTemplateType.TemplateType == TemplateTypes.GiftPhotoText)
        {
            if (GetTemplate(TemplateTypes.GiftPhotoText)?.Item is ProductNameTemplateModel editTemplate)
            {
                editTemplate.PhotoBookPageCover.RefreshType =
                    RefreshCanvasContentType.All;
            }
        }


        TemplateValidateStep();
        return ok;
    }

    /// <summary>
    /// Decides what pressing next does for the current step; the last step of each flow triggers
    /// creation instead of just advancing.
    /// </summary>
    protected override async Task TemplateNext()
    {
        if (SelectedTemplateType != null)
        {
            var tmpBook = GetTemplate(TemplateTypes.PhotobookType)?.Item as PhotobookTypeTemplateModel;
            var selectImageTemplate = GetTemplate(TemplateTypes.SelectImages)?.Item as SelectImagesTemplateModel;

            switch (SelectedTemplateType.TemplateType)
            {
                case TemplateTypes.PhotobookType:
                    if (selectImageTemplate != null && tmpBook != null)
                    {
                        // The chosen book template's image count becomes the picker limit on the
                        // select-images step, so it must be copied before that step is reached.
                        selectImageTemplate.MaxImagesCount = tmpBook.SelectedBookTemplate.ImagesCountInBook;
                    }

                    await FakeNavigationForward();
                    break;
                case TemplateTypes.GiftPhotoText:
                    // Templates that don't use the image step skip straight to the progress step
                    // and create the book with only the cover.
                    if (tmpBook != null && !tmpBook.SelectedBookTemplate.ShowSelectImages)
                    {
                        // Create from template
                        await FakeNavigationForward(TemplateTypes.CreatePhotobook);
                        await CreatePhotoBook();
                    }
                    else
                    {
                        await FakeNavigationForward();
                    }

                    break;
                case TemplateTypes.SelectImages:
                    // Disables next before the long-running creation so it can't be started twice.
                    IsValid = false;
                    await FakeNavigationForward();
                    await CreatePhotoBook();

                    break;
                case TemplateTypes.NameTags:
                    await CreateNameTags();
                    break;
            }
        }
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    public override void OnAppearing()
    {
        if (FirstTimeAppearing)
        {
            PhotobookTypeSwitchAsync();
        }

        base.OnAppearing();
    }

    /// <summary>
    /// Toggles between the two book types: if EmptyPhotobook is set, it sets MyFirstYearPhotobook
    /// and selects the standard template, otherwise it sets EmptyPhotobook and selects the generic
    /// one. First throws if the wanted template type is not in BookTemplates. Does nothing when the
    /// current step is not the book-type step.
    /// </summary>
    private void PhotobookTypeSwitchAsync()
    {
        if (SelectedTemplateType?.Item is not PhotobookTypeTemplateModel tmpBook)
        {
            return;
        }

        if (tmpBook.EmptyPhotobook)
        {
            tmpBook.MyFirstYearPhotobook = true;
            tmpBook.SelectedBookTemplate =
                tmpBook!.BookTemplates!.First(x => x.BookTemplateType == BookTemplateType.PhotobookStandard);
        }
        else
        {
            tmpBook.EmptyPhotobook = true;
            tmpBook.SelectedBookTemplate =
                tmpBook!.BookTemplates!.First(x => x.BookTemplateType == BookTemplateType.PhotobookGeneric);
        }

        IsValid = true;
    }

    /// <summary>
    /// Creates a name-tag product with an empty title, reloads the full book and opens the page
    /// editor on its first page. On a failed reload it alerts the user and goes back.
    /// </summary>
    private async Task CreateNameTags()
    {
        errors = string.Empty;
        KeepScreenOn();

        if (GetTemplate(TemplateTypes.NameTags)?.Item is not CreateNameTagsTemplateModel)
        {
            return;
        }

        IsSaving = true;
        // Short delay after setting IsSaving before the server call.
        await Task.Delay(200);

        // Kept in the field like a photo book, although name tags have no page upload.
        resultCreateBook = await _clubAppPhotoBook.AddPhotoBook(BookTemplateType.NameTagStandard, "");

        if (!resultCreateBook.WasSuccessful || resultCreateBook.Model == null)
        {
            await DialogService.ShowAlertAsync(resultCreateBook.ErrorMessage, null, AppResources.Ok);
            IsSaving = false;
            KeepScreenOn(false);
            return;
        }

        var result = await _clubAppPhotoBook.PhotoBookV2(resultCreateBook.Model.PhotoBookId);

        if (result.WasSuccessful && result.Model != null)
        {
            await GoToAsync("MyProductsPageEditView", new Dictionary<string, object>
            {
                { "PageNumber", result.Model.Pages.First().PageNumber },
                { "PhotoBookV2", result.Model },
            });
            RemovePreviousPage();
        }
        else
        {
            await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
            KeepScreenOn(false);
            await GoBack();
        }
    }

    /// <summary>
    /// Creates the photo book on the server from the chosen template type and the cover title, then
    /// runs the page upload. All three step models must exist, otherwise it returns without saving.
    /// </summary>
    private async Task CreatePhotoBook()
    {
        errors = string.Empty;
        KeepScreenOn();

        var tmpBook = GetTemplate(TemplateTypes.PhotobookType)?.Item as PhotobookTypeTemplateModel;
        var tmpProduktName = GetTemplate(TemplateTypes.GiftPhotoText)?.Item as ProductNameTemplateModel;
        var model = GetTemplate(TemplateTypes.CreatePhotobook)?.Item as CreatePhotobookTemplateModel;


        if (model == null || tmpBook == null || tmpProduktName == null)
        {
            return;
        }

        IsSaving = true;
        model.ProgressStatus = string.Format(AppResources.Creating_Your_Photobook_Dot_Dot_Dot);
        model.ProgressSubStatus = AppResources.Create_A_Photo_Book;
        await Task.Delay(200);

        resultCreateBook = await _clubAppPhotoBook.AddPhotoBook(tmpBook.SelectedBookTemplate.BookTemplateType,
            tmpProduktName.PhotoBookPageCover.Title);

        if (!resultCreateBook.WasSuccessful || resultCreateBook.Model == null)
        {
            await DialogService.ShowAlertAsync(resultCreateBook.ErrorMessage, null, AppResources.Ok);
            IsSaving = false;
            KeepScreenOn(false);
            // On a failed create the wizard leaves the progress step, since it can't continue
            // without a book.
            await GoBack();
            return;
        }

        // Stored in the field before awaiting so the resume handler can see that an upload is
        // still running.
        uploadPagesTask = UploadSelectedImagesForPages();
        await uploadPagesTask;
    }

    /// <summary>
    /// Uploads the cover and then each selected image to consecutive pages of the created book,
    /// updating the progress model as it goes. It can be left early by the pause flag and called
    /// again; the saved state makes it continue where it stopped. After the last image it reports
    /// collected errors, releases the selected media, reloads the book and opens the editor.
    /// </summary>
    private async Task UploadSelectedImagesForPages()
    {
        if (resultCreateBook?.Model != null)
        {
            KeepScreenOn();

            var tmpImage = GetTemplate(TemplateTypes.SelectImages)?.Item as SelectImagesTemplateModel;

            var tmpProduktName = GetTemplate(TemplateTypes.GiftPhotoText)?.Item as ProductNameTemplateModel;
            var model = GetTemplate(TemplateTypes.CreatePhotobook)?.Item as CreatePhotobookTemplateModel;

            var displayWidth = DeviceDisplay.MainDisplayInfo.Width;

            if (tmpProduktName == null || tmpImage == null || model == null)
            {
                return;
            }

            // The cover counts as one extra image when a file was picked for it; e.g. 3 photos
            // plus a cover give totalImages 4, so the cover shows 25% and the last photo 100%.
            totalImages = !string.IsNullOrEmpty(tmpProduktName?.FileResult?.FileName)
                ? tmpImage.SelectedItems.Count + 1
                : tmpImage.SelectedItems.Count;

            LogService.ConsoleWriteLineDebug($"SaveImages Count {totalImages}");
            Result<PhotoBookV2> result;
            Stream image;

            if (uploadPhotobookPageState == UploadPhotobookImagesState.NotStarted)
            {
                //--- Photobook cover ---
                if (!string.IsNullOrEmpty(tmpProduktName?.FileResult?.FileName))
                {
                    image = await tmpProduktName.FileResult.OpenReadAsync();
                    Stream bild = image;
                    // A local copy of the stream is captured for the preview image source.
                    model.Image = ImageSource.FromStream(() => bild);
                    model.ProgressSubStatus = string.Format(AppResources.Page_Nr_Is_Currently_Being_Prepared, imageNr);
                    CalculateProgress(model, imageNr, totalImages);
                    await Task.Delay(300);
                    // The cover always goes to page 0; its base size, crop and format come from
                    // the title step so the server page matches what was edited on the canvas.
                    pageIndex = 0;
                    LogService.ConsoleWriteLineDebug($"SaveImages PageIndex {pageIndex} ImageNr {imageNr}");
                    resultCreateBook.Model.Pages[pageIndex].BaseImageWidth =
                        tmpProduktName.PhotoBookPageCover.BaseImageWidth;
                    resultCreateBook.Model.Pages[pageIndex].BaseImageHeight =
                        tmpProduktName.PhotoBookPageCover.BaseImageHeight;
                    resultCreateBook.Model.Pages[pageIndex].CropLeft = tmpProduktName.PhotoBookPageCover.CropLeft;
                    resultCreateBook.Model.Pages[pageIndex].CropTop = tmpProduktName.PhotoBookPageCover.CropTop;
                    resultCreateBook.Model.Pages[pageIndex].CropRight = tmpProduktName.PhotoBookPageCover.CropRight;
                    resultCreateBook.Model.Pages[pageIndex].CropBottom = tmpProduktName.PhotoBookPageCover.CropBottom;
                    resultCreateBook.Model.Pages[pageIndex].ImageFormatType =
                        tmpProduktName.PhotoBookPageCover.ImageFormatType;

                    resultCreateBook.Model.Pages[pageIndex].RefreshType = RefreshCanvasContentType.All;
                    // The cover is uploaded as picked, without orientation or recompression.
                    var (ok, returnPath) = await SaveImageToPhotobookPage(resultCreateBook.Model, false,
                        tmpProduktName.FileResult, null, resultCreateBook.Model.Pages[pageIndex], mediaPath,
                        displayWidth);
                    imageNr++;
                    // After the cover, pageIndex is 1 and imageNr is 2, so the first photo goes to
                    // page 1.
                    pageIndex++;
                }
            }

            // Upload images for pages
            uploadPhotobookPageState = UploadPhotobookImagesState.Started;
            if (pauseUploadPageImage)
            {
                LogService.ConsoleWriteLineDebug($"Pause upload page image. ext pageindex {pageIndex}");
                return;
            }

            // The run counter walks the selected photos from 1 and only uploads the photo whose
            // position equals pageIndex. In a first run both advance together. After a pause at
            // pageIndex 3, the resumed run skips photos 1 and 2 and starts with photo 3.
            var pageCurrentIndexRunNr = 1;
            foreach (var photo in tmpImage.SelectedItems)
            {
                if (pageCurrentIndexRunNr == pageIndex)
                {
                    image = await photo.OpenReadAsync();
                    Stream bild = image;
                    model.Image = ImageSource.FromStream(() => bild);
                    model.ProgressSubStatus = string.Format(AppResources.Page_Nr_Is_Currently_Being_Prepared, imageNr);
                    CalculateProgress(model, imageNr, totalImages);
                    await Task.Delay(200);
                    LogService.ConsoleWriteLineDebug(
                        $"SaveImages PageIndex {pageIndex} ImageNr {imageNr} pageCurrentIndexRunNr {pageCurrentIndexRunNr}");
                    // Photos are auto-oriented and recompressed before upload; on failure the
                    // returned text is the error message, which is collected rather than stopping
                    // the loop.
                    var (ok, returnPath) = await SaveImageToPhotobookPage(resultCreateBook.Model, true, null, photo,
                        resultCreateBook.Model.Pages[pageIndex], mediaPath, displayWidth);
                    if (!ok)
                    {
                        errors = errors + resultCreateBook.Model.Pages[pageIndex].PageNumberText + ":" + returnPath +
                                 Environment.NewLine;
                    }

                    imageNr++;
                    pageIndex++;
                }

                // Checked after each photo, so a pause takes effect between images and never in
                // the middle of one.
                if (pauseUploadPageImage)
                {
                    LogService.ConsoleWriteLineDebug($"Pause upload page image. next pageIndex {pageIndex}");
                    return;
                }

                pageCurrentIndexRunNr++;
            }

            IsSaving = false;

            if (errors != string.Empty)
            {
                await DialogService.ShowAlertAsync(errors, AppResources.GarriTix, AppResources.Ok);
                errors = string.Empty;
            }
            // The selected media files are released and the list emptied only after every page has
            // been processed.
            DisposeItems(tmpImage);
            uploadPhotobookPageState = UploadPhotobookImagesState.PagesUploadedAllDone;
            KeepScreenOn(false);

            // The book is reloaded so the editor receives the pages as now stored on the server.
            result = await _clubAppPhotoBook.PhotoBookV2(resultCreateBook.Model.PhotoBookId);

            if (result.WasSuccessful && result.Model != null)
            {
                await GoToAsync("MyProductsEditView", new Dictionary<string, object>
                {
                    { "PhotoBookV2", result.Model },
                });
                RemovePreviousPage();
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
                await GoBack();
            }
        }
    }

    /// <summary>
    /// Uploads one image to a page and stores the local caches. Item1 tells success. Item2 is the
    /// image cache name on success or an error message on failure. The image comes from fileResult
    /// if set, otherwise from mediaFile. The page is saved twice: first with the full image as
    /// base64, then with a preview generated from the saved page, whose thumbnail is written to
    /// mediaPath when the response includes one.
    /// </summary>
    private async Task<Tuple<bool, string>> SaveImageToPhotobookPage(PhotoBookV2 book,
        bool autoOrientAndCompressImage, FileResult? fileResult, IMediaFile? mediaFile,
        PhotoBookPageV2 page, string mediaPath, double displayWidth)
    {
        using var fileHelper = new ImageDownloader();
        var returnPreviewPath = "";
        Stream image;
        //-- Compress and rotate image --
        if (autoOrientAndCompressImage)
        {
            // The file is opened twice because reading consumes the stream: once for the codec
            // that reports the stored orientation, once to decode the bitmap.
            using var codecStream = fileResult != null ? await fileResult.OpenReadAsync() : await mediaFile.OpenReadAsync();
            using var codec = TmSkiaSharpHelper.CodecFromStream(codecStream);
            using var decodeStream = fileResult != null ? await fileResult.OpenReadAsync() : await mediaFile.OpenReadAsync();
            using var decodedBitmap = SKBitmap.Decode(decodeStream);
            var bitmap = decodedBitmap;

            if (bitmap == null)
            {
                // A decode failure is reported with a HEIF-specific message only for media files
                // with the "heif" extension; everything else gets the general unsupported message.
                if (mediaFile?.Extension == "heif")
                {
                    return
                        new Tuple<bool, string>(false, AppResources.HEIF_Images_Are_Currently_Not_Supported);
                }

                return
                    new Tuple<bool, string>(false,
                        AppResources.One_Or_Several_Of_The_Images_Are_Not_Supported);
            }

            if (codec != null)
            {
                bitmap = TmSkiaSharpHelper.AutoOrient(bitmap, codec.EncodedOrigin);
            }

            // AutoOrient may return a new bitmap; it is disposed here only when it differs from
            // the decoded one, so the same bitmap is never disposed twice.
            using var orientedBitmap = ReferenceEquals(bitmap, decodedBitmap) ? null : bitmap;

            var printProductImageData = PdfGeneratorService.GetPrintProductImageData(page.ImageFormatType,
                page.PageTemplateType, new BookTemplateTypeMetaData(book.ProductType, PrintSize.Standard, false));

            // Images smaller than the print minimum for this page's format and template in either
            // dimension are rejected before any upload.
            if (printProductImageData.MinWidth > Convert.ToInt32(bitmap.Width) ||
                printProductImageData.MinHeight > Convert.ToInt32(bitmap.Height))
            {
                return new Tuple<bool, string>(false,
                    AppResources.Image_To_Small_Please_Change_Edit_Selection_Of_Image);
            }

            using var skImage = SKImage.FromBitmap(bitmap);
            // Re-encoded as JPEG at quality 80.
            image = skImage.Encode(SKEncodedImageFormat.Jpeg, 80).AsStream(true);
        }
        else
        {
            //-- Normal image upload --
            image = fileResult != null ? await fileResult.OpenReadAsync() : await mediaFile.OpenReadAsync();
        }

        // The bytes are buffered so the same data can be sent as base64 and also written to the
        // local cache after a successful save.
        using var ms = new MemoryStream();
        await image.CopyToAsync(ms);
        image.Dispose();
        var base64 = Convert.ToBase64String(ms.ToArray());
        var resultSavePage = await _clubAppPhotoBook.SavePhotoBookPage(page, base64);

        if (resultSavePage is { WasSuccessful: true, Model: not null })
        {
            // The full image is cached locally under the name the server assigned.
            await File.WriteAllBytesAsync(Path.Combine(mediaPath, resultSavePage.Model.ImageCacheName), ms.ToArray());
            returnPreviewPath = resultSavePage.Model.ImageCacheName;
            await Task.Delay(200);
            var previewByte64String =
                await _pdfGeneratorService.GetPreviewByte64String(displayWidth, resultSavePage.Model,
                    new BookTemplateTypeMetaData(book.ProductType, PrintSize.Standard, false));
            // Second save sends no image data, only the preview string built from the page the
            // server returned.
            var resultSavePagePreview = await _clubAppPhotoBook.SavePhotoBookPage(page, null, previewByte64String);


            if (resultSavePagePreview is { WasSuccessful: true, Model: not null })
            {
                if (!string.IsNullOrEmpty(resultSavePagePreview.Model.PageThumbnailCacheName) &&
                    !string.IsNullOrEmpty(resultSavePagePreview.Model.PageThumbnail))
                {
                    await fileHelper.SaveMedia(Path.Combine(mediaPath, resultSavePagePreview.Model.PageThumbnailCacheName),
                        resultSavePagePreview.Model.PageThumbnail);
                }

                page = resultSavePagePreview.Model;
            }
            else
            {
                page = resultSavePage.Model;
                return new Tuple<bool, string>(false, resultSavePagePreview.ErrorMessage);
            }
        }
        else
        {
            return new Tuple<bool, string>(false, resultSavePage.ErrorMessage);
        }

        return new Tuple<bool, string>(true, returnPreviewPath);
    }

    /// <summary>
    /// Disposes every selected media file and replaces the list with a new empty collection, so the
    /// step holds no file handles afterwards.
    /// </summary>
    private void DisposeItems(SelectImagesTemplateModel model)
    {
        if (model.SelectedItems?.Any() == true)
        {
            foreach (var album in model.SelectedItems)
            {
                album?.Dispose();
            }
        }
        model.SelectedItems = new ObservableCollection<IMediaFile>();
    }

    /// <summary>
    /// Opens the gallery picker, limited to the number of images still allowed, and appends the
    /// picked files, checking the limit again per file. The status text is updated as "selected of
    /// maximum".
    /// </summary>
    private async Task PickImages(SelectImagesTemplateModel model)
    {
        var tmpBook = GetTemplate(TemplateTypes.PhotobookType)?.Item as PhotobookTypeTemplateModel;
        if (model != null)
        {
            var request = new MediaPickRequest(model.MaxImagesCount - model.SelectedItems.Count, MediaFileType.Image)
            {
                PresentationSourceBounds = Rect.Zero,
                Title = AppResources.Select_Images_To_Use_In_the_Book,
            };

            try
            {
                var result = await MediaGallery.PickAsync(request, CancellationToken.None);
                if (result.Files != null)
                {
                    foreach (var albumImage in result.Files)
                    {
                        if (model.SelectedItems.Count < model.MaxImagesCount)
                        {
                            model.SelectedItems.Add(albumImage);
                        }
                    }

                    model.ImagesStatus = string.Format(AppResources.Nr_Photos_Selected_Of_Nr, model.SelectedItems.Count,
                        model.MaxImagesCount);
                }
            }
            catch (TaskCanceledException ex)
            {
                // A cancelled picker task shows a fixed alert; other TaskCanceledExceptions are
                // caught without a message.
                if (ex.Task?.Status == TaskStatus.Canceled)
                {
                    await DialogService.ShowAlertAsync("Du har 30 minuter på dig att välja bilder",
                        AppResources.GarriTix,
                        AppResources.Ok);
                }
            }
        }
    }

    /// <summary>
    /// Sets the progress as a percentage of completed over total; e.g. imageNr 3 of totalImages 4
    /// gives 75. Callers only use it while processing an image, so total is at least 1.
    /// </summary>
    private void CalculateProgress(CreatePhotobookTemplateModel model, long completed, long total)
    {
        var completed1 = Convert.ToDouble(completed);
        var total1 = Convert.ToDouble(total);
        var progress = completed1 / total1;

        model.ProgressPercent = (float)progress * 100;
    }
}
