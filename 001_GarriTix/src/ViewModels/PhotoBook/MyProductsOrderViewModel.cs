/*
 * Drives the order flow for a photo book: it renders the book to two PDFs (covers, then pages),
 * uploads each in 1 MB chunks under a server-issued file handle, and then opens a single-sign-on
 * checkout link in the external browser. GoToWebOrder works as a resumable state machine over
 * UploadPhotobookState: each stage runs only when the state equals its entry value and advances
 * the state on success, so a later call skips finished stages. App sleep and resume messages set
 * and clear pauseUploading, which the stages check. UploadChunkedFile keeps its stream offset in
 * position so a resumed run continues from there. Progress, status texts and a preview thumbnail
 * are bound properties updated along the way, and CleanUp drops the messenger registrations made
 * in the constructor.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook;

public class MyProductsOrderViewModel : BaseViewModel
{
    private readonly IClubAppMembers clubAppMembers;
    private readonly IClubAppPhotoBooks clubAppPhotoBook;
    private readonly IPdfGeneratorService pdfGeneratorService;
    private readonly IClubAppCart clubAppCart;
    private float _progressPercent;
    private bool _showProgressStatus;
    /// <summary>
    /// Upload handle from UploadKey for the file being sent; null means the next upload stage
    /// fetches a new one. UploadChunkedFile sets it back to null after each file, so the cover and
    /// the pages use separate handles.
    /// </summary>
    private Result<StringModel> fileHandlerResult;
    /// <summary>
    /// Set while the app sleeps; the render and upload stages check it and return early, leaving
    /// the state, offset and handle as they are so a later run can continue.
    /// </summary>
    private bool pauseUploading = false;
    /// <summary>
    /// Byte offset in the file being uploaded where the next chunk starts; kept across a pause and
    /// reset to 0 whenever a file finishes, fails or is cancelled.
    /// </summary>
    private long position;
    /// <summary>
    /// Cover render outcome as success flag, file path (or message on failure) and target; kept
    /// across runs so a resumed run can upload without rendering again.
    /// </summary>
    private Tuple<bool, string, ExportPdfTarget> result;
    private Tuple<bool, string, ExportPdfTarget> resultPages;
    /// <summary>
    /// Bytes of the current file already sent, used for the progress bar.
    /// </summary>
    private long totalBytesRead;
    /// <summary>
    /// Sizes measured before uploading; their sum is the 100% mark for upload progress.
    /// </summary>
    private long fileSizeCover;
    private long fileSizePages;
    /// <summary>
    /// Share of the combined PDF bytes per book page, used to map the upload offset onto a page for
    /// the preview thumbnail.
    /// </summary>
    private long fakePageSize;
    private PhotoBookV2 _currentPhotoBook = new();
    private string _previewImage = "";
    private string _progressStatus = "";
    private string _progressSubStatus = "";
    /// <summary>
    /// Cleared by CancelUpload to end the chunk loop; GoToWebOrder sets it back at the start of
    /// each run.
    /// </summary>
    private bool keepUploading = true;
    /// <summary>
    /// Page index whose thumbnail the preview shows during upload; starts at 1 and grows as the
    /// offset passes page boundaries.
    /// </summary>
    private int fakeCurrentPageNr = 1;
    private int cartItemsCount = -1;
    private bool showCartIsVisible = true;
    /// <summary>
    /// Task of the GoToWebOrder run in progress, so the resume handler can wait for it instead of
    /// starting a second run alongside it.
    /// </summary>
    private Task orderRun = Task.CompletedTask;


    /// <summary>
    /// Stage reached by the order flow; set through the property so the two computed visibility
    /// flags are refreshed.
    /// </summary>
    private UploadPhotobookState uploadPhotobookState;

    public MyProductsOrderViewModel(IClubAppCart clubAppCart, IClubAppPhotoBooks clubAppPhotoBook,
        IClubAppMembers clubAppMembers,
        IPdfGeneratorService pdfGeneratorService,
        IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
        ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppCart = clubAppCart;
        this.clubAppPhotoBook = clubAppPhotoBook;
        this.clubAppMembers = clubAppMembers;
        this.pdfGeneratorService = pdfGeneratorService;

        // Start with no stage done and no upload handle or offset.
        UploadPhotobookState = UploadPhotobookState.NotStarted;
        fileHandlerResult = null;
        position = 0;
        totalBytesRead = 0;

        // Unregister first, because WeakReferenceMessenger throws when the same recipient
        // registers twice for one message type.
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        WeakReferenceMessenger.Default.Register<TsAppSleepMessage>(this, (_, _) =>
        {
            // Nothing to pause before a run starts or after it has finished.
            if (UploadPhotobookState == UploadPhotobookState.NotStarted ||
                UploadPhotobookState == UploadPhotobookState.PagesUploadedAllDone)
            {
              return;
            }

            // For the in-progress states, ask the PDF renderer to stop and raise the pause flag;
            // the running GoToWebOrder sees the flag at its next check and returns without
            // advancing the state.
            switch (UploadPhotobookState) {
                case UploadPhotobookState.Started:
                case UploadPhotobookState.CoverExported:
                case UploadPhotobookState.PagesExported:
                case UploadPhotobookState.CoverUploaded:
                    WeakReferenceMessenger.Default.Send(new CancelRenderPdfMessage(true));
                    pauseUploading = true;
                    break;
            }
        });

        WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
        // Clears the pause and runs the order flow again from the saved state, since a paused run
        // has already returned or is about to.
        WeakReferenceMessenger.Default.Register<TsAppResumeMessage>(this, async (_, _) =>
        {
            if (UploadPhotobookState == UploadPhotobookState.NotStarted || UploadPhotobookState == UploadPhotobookState.PagesUploadedAllDone) 
            {
                return;
            }

            switch (UploadPhotobookState)
            {
                case UploadPhotobookState.Started or UploadPhotobookState.CoverExported or UploadPhotobookState.PagesExported or UploadPhotobookState.CoverUploaded:
                    pauseUploading = false;
                    LogService.ConsoleWriteLineDebug( "Log Photobook: App resume from pause. current done state " + UploadPhotobookState.ToString() + " " + DateTime.Now.ToShortTimeString() + " ");
                    if (!orderRun.IsCompleted)
                    {
                        // A run still in flight either goes on now that the pause flag is cleared
                        // or is stopping at the pause; only the latter needs a new run.
                        var running = orderRun;
                        await running;
                        // No restart when another run replaced orderRun, the app paused again
                        // while waiting, or the awaited run ended in a reset or finished state.
                        if (orderRun != running || pauseUploading ||
                            UploadPhotobookState == UploadPhotobookState.NotStarted ||
                            UploadPhotobookState == UploadPhotobookState.PagesUploadedAllDone)
                        {
                            break;
                        }
                    }
                    // The new run skips stages already done, using the state, the render results,
                    // position and fileHandlerResult as the paused run left them.
                    orderRun = GoToWebOrder();
                    await orderRun;
                    KeepScreenOn(false);
                    break;
            }
           
        });
    }

    #region Command binding

    /// <summary>
    /// Each command property builds a new Command on every read.
    /// </summary>
    public ICommand PreviewCommand => new Command(async () =>
    {
        await ShowPreviewMenu();
    });

    public ICommand GoToWebOrderCommand => new Command(async () => { await StartGoToWebOrder(); });

    public ICommand CancelCommand => new Command(CancelUpload);

    public ICommand KeepCreatingCommand => new Command(async () => { await KeepCreating(); });

    public ICommand GoToCheckoutCommand => new Command(async () => { await GotoCheckout(); });

    public ICommand ShowCartCommand => new RelayCommand(async () => { await ShowCart(); });

    #endregion

    #region Properties 

    public int CartItemsCount
    {
        get => cartItemsCount;
        set { SetProperty(ref cartItemsCount, value); }
    }
    public string PreviewImage
    {
        get => _previewImage;
        set
        {
            if (value != _previewImage)
            {
                SetProperty(ref _previewImage, value);
            }
        }
    }

    public bool ShowCartIsVisible
    {
        get => showCartIsVisible;
        set { SetProperty(ref showCartIsVisible, value); }
    }

    public PhotoBookV2 CurrentPhotoBook
    {
        get => _currentPhotoBook;
        set { SetProperty(ref _currentPhotoBook, value); }
    }

    /// <summary>
    /// Changing the stage also raises change notices for the two computed flags that read it.
    /// </summary>
    public UploadPhotobookState UploadPhotobookState
    {
        get => uploadPhotobookState;
        set
        {
            SetProperty(ref uploadPhotobookState, value);
            OnPropertyChanged(nameof(ShowProgressStatusUploading));
            OnPropertyChanged(nameof(ShowProgressStatusUploadingDone));
        }
    }

    /// <summary>
    /// Same refresh as UploadPhotobookState, since both computed flags read this value too.
    /// </summary>
    public bool ShowProgressStatus
    {
        get => _showProgressStatus;
        set
        {
            SetProperty(ref _showProgressStatus, value);
            OnPropertyChanged(nameof(ShowProgressStatusUploading));
            OnPropertyChanged(nameof(ShowProgressStatusUploadingDone));
        }
    }

    /// <summary>
    /// True while the progress panel shows and the flow has not reached PagesUploadedAllDone.
    /// </summary>
    public bool ShowProgressStatusUploading
    {
        get
        {
            if (ShowProgressStatus && UploadPhotobookState != UploadPhotobookState.PagesUploadedAllDone)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The finished panel appears only when the backend enables the BuyProductsWithMoneyFunction
    /// module flag; without it the finished state shows neither panel.
    /// </summary>
    public bool ShowProgressStatusUploadingDone
    {
        get
        {
            if (ShowProgressStatus && UploadPhotobookState == UploadPhotobookState.PagesUploadedAllDone)
            {
                if (((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions
                        .BuyProductsWithMoneyFunction))
                {
                    return true;
                }

                return false;
            }

            return false;
        }
    }

    public string ProgressStatus
    {
        get => _progressStatus;
        set { SetProperty(ref _progressStatus, value); }
    }

    public string ProgressSubStatus
    {
        get => _progressSubStatus;
        set { SetProperty(ref _progressSubStatus, value); }
    }

    public float ProgressPercent
    {
        get => _progressPercent;
        set { SetProperty(ref _progressPercent, value); }
    }

    #endregion

    /// <summary>
    /// Resets all resume data so GoToWebOrder starts from scratch: state NotStarted, no handle,
    /// offset 0, page counter 1, stored render results dropped. KeepScreenOn(false) runs once the
    /// flow returns, whichever way it returned.
    /// </summary>
    private async Task StartGoToWebOrder()
    {
        UploadPhotobookState = UploadPhotobookState.NotStarted;
        fileHandlerResult = null;
        position = 0;
        totalBytesRead = 0;
        fakeCurrentPageNr = 1;

        result = null;
        resultPages = null;

        orderRun = GoToWebOrder();
        await orderRun;
        KeepScreenOn(false);
    }

    /// <summary>
    /// Only flags the chunk loop to stop and tells the renderer to stop; the stage that is running
    /// then handles the cancel result and resets itself.
    /// </summary>
    private void CancelUpload()
    {
        keepUploading = false;
        WeakReferenceMessenger.Default.Send(new CancelRenderPdfMessage(true));
    }

    /// <summary>
    /// Refuses to leave, with a toast, while the progress panel is up. With the buy module enabled,
    /// leaving is allowed once the finished panel shows; otherwise any visible panel blocks it.
    /// Returns true only after the base navigation has run.
    /// </summary>
    public override async Task<bool> GoBack()
    {
        if (((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions
                .BuyProductsWithMoneyFunction))
        {
            if (ShowProgressStatus && !ShowProgressStatusUploadingDone)
            {
                DialogService.ShowToast(AppResources.Click_Cancel_Before_You_Can_Leave_The_Page, 3);
                return false;
            }
        }
        else
        {
            if (ShowProgressStatus)
            {
                DialogService.ShowToast(AppResources.Click_Cancel_Before_You_Can_Leave_The_Page, 3);
                return false;
            }
        }

        await base.GoBack();

        return true;
    }

    /// <summary>
    /// Renders covers and pages together with print validation and shows the PDF: on Android
    /// through the system file opener, elsewhere via the PdfView route with the file path as
    /// parameter.
    /// </summary>
    private async Task ShowPreviewMenu()
    {
        if (CurrentPhotoBook.PhotoBookId == 0)
        {
            return;
        }

        ShowProgressStatus = true;

        ProgressPercent = 0;
        ProgressStatus = AppResources.Render_Photobook;
        ProgressSubStatus = AppResources.Your_Design_Is_Currently_Being_Processed_And_Saved_And_More;

        await Task.Delay(200);


        // Progress is reported as item counts out of pages plus two; e.g. 10 pages gives 12, so
        // item 3 shows 25%.
        var totalPages = CurrentPhotoBook.Pages.Count + 2; //pages plus cover + empty back cover

        var progress = new Progress<int>(currentItem => { CalculateProgress(currentItem, totalPages); });
        
        var logFirebase = DateTime.Now;

        var resultGeneratePdf =
            await pdfGeneratorService.GeneratePdf(CurrentPhotoBook, ExportPdfTarget.CoversAndPagesPrintValidation, progress);

        // A failure whose message is "Cancel" ends quietly; any other message is shown, reported
        // and followed by GoBack. Item2 holds the message on failure and the file path on success.
        if (!resultGeneratePdf.Item1)
        {
            if (resultGeneratePdf.Item2 != "Cancel")
            {
                ShowProgressStatus = false;
                await DialogService.ShowAlertAsync(resultGeneratePdf.Item2, AppResources.GarriTix,
                    AppResources.Ok);
                
                var createValueDictionary = new Dictionary<string, object> { { "Typ", resultGeneratePdf.Item2 } };
                LogService.ReportError(new Exception("Error or Cancel in export photobook to pdf"),createValueDictionary);
                AnalyticsService.LogEvent("PhotoBookGeneratePdfError");

                IsValid = false;

                await GoBack();
            }
                
            ShowProgressStatus = false;
            return;
        }
        
        // A success result whose text is "Canceled" also ends without opening anything and marks
        // the view invalid.
        if (resultGeneratePdf.Item2 == "Canceled")
        {
            ShowProgressStatus = false;
            IsValid = false;
            return;
        }
        
        // Render time is logged as hours:minutes:seconds of the elapsed span.
        AnalyticsService.LogEvent("PhotoBook", "PreviewGeneratePdfTime",
            (DateTime.Now - logFirebase).Hours + ":" + (DateTime.Now - logFirebase).Minutes + ":" + (DateTime.Now - logFirebase).Seconds);

        ShowProgressStatus = false;

        IsValid = true;

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(resultGeneratePdf.Item2) });
        }
        else
        {
            await GoToAsync("PdfView", new Dictionary<string, object> { { "Path", resultGeneratePdf.Item2 } });
        }
    }

    /// <summary>
    /// Runs the order from the current stage to the end. Each stage block checks
    /// UploadPhotobookState, so after a pause the next call starts where the last one stopped.
    /// Render failures and pauses return with the state unchanged; a failed or cancelled upload
    /// resets it to NotStarted.
    /// </summary>
    private async Task GoToWebOrder()
    {
        if (!InternetConnectionHelper.InternetAccess(DialogService, true) || CurrentPhotoBook.PhotoBookId == 0)
        {
            return;
        }

        // The mobile-data confirmation is asked only on a fresh start, not when resuming.
        if (UploadPhotobookState == UploadPhotobookState.NotStarted && !InternetConnectionHelper.OnWifi())
        {
            if (await DialogService.ConfirmAsync(AppResources.The_Photo_Book_Will_Now_Be_Sent_To_Order_And_More,
                    "",
                    AppResources.Ok, AppResources.Cancel) == false)
            {
                return;
            }
        }

        if (UploadPhotobookState == UploadPhotobookState.NotStarted)
        {
            UploadPhotobookState = UploadPhotobookState.Started;
        }

        var logFirebase = DateTime.Now;

        KeepScreenOn(true);

        var totalPages = CurrentPhotoBook.Pages.Count + 2; //pages plus cover + empty back cover

        var progress = new Progress<int>(currentItem => { CalculateProgress(currentItem, totalPages); });

        ShowProgressStatus = true;

        // Clears any earlier cancel so the chunk loop runs again.
        keepUploading = true;

        //************ Cover And One Backcover ************
        var logFireBase = UploadPhotobookState == UploadPhotobookState.Started;

        // logFireBase above is true only when this run starts at Started, so runs resumed from a
        // later stage send no timing events.
        if (UploadPhotobookState == UploadPhotobookState.Started)
        {
            ProgressStatus = AppResources.Preparing_Your_Cover;
            ProgressSubStatus = AppResources.Your_Design_Is_Currently_Being_Processed_And_Saved_And_More;

            await Task.Delay(200);
            
            var logCoverTime = DateTime.Now;
            result = await pdfGeneratorService.GeneratePdf(CurrentPhotoBook, ExportPdfTarget.Covers, progress);
            LogService.ConsoleWriteLineDebug("Log Photobook: " + (DateTime.Now - logCoverTime).Minutes + " minutes and " + (DateTime.Now - logCoverTime).Seconds + " seconds for render " + "Cover.pdf" + " ");

            if (!result.Item1)
            {
                if (result.Item2 != "Cancel")
                {
                    ShowProgressStatus = false;
                    await DialogService.ShowAlertAsync(result.Item2, AppResources.GarriTix, AppResources.Ok);
                    
                    var createValueDictionary = new Dictionary<string, object> { { "Error", result.Item2 } };
                    LogService.ReportError(new Exception("Error in export photobook to pdf"),createValueDictionary);
                    AnalyticsService.LogEvent("PhotoBookGeneratePdfError");
                    
                    await GoBack();
                }

                ShowProgressStatus = false;
                return;
            }

            if (result.Item2 == "Canceled")
            {
                ShowProgressStatus = false;
                IsValid = false;
                return;
            }
            
            // Checked after the render: a pause during it returns with the state still Started, so
            // the resumed run renders the cover again.
            if (pauseUploading)
            {
                LogService.ConsoleWriteLineDebug( "Log Photobook: App pause while create covers " + DateTime.Now.ToShortTimeString() + " ");
                return;
            }
            
            UploadPhotobookState = UploadPhotobookState.CoverExported;
        }

        //************ The Content pages and the last 2 backcover  ************
        if (UploadPhotobookState == UploadPhotobookState.CoverExported)
        {
            // Pages are rendered into a second PDF, separate from the cover file, with its own
            // success, cancel and pause handling.
            ProgressStatus = AppResources.Preparing_Pages;
            var logCoverTime = DateTime.Now;
            resultPages = await pdfGeneratorService.GeneratePdf(CurrentPhotoBook, ExportPdfTarget.Pages, progress,
                2);
            LogService.ConsoleWriteLineDebug("Log Photobook: " + (DateTime.Now - logCoverTime).Minutes + " minutes and " + (DateTime.Now - logCoverTime).Seconds + " seconds for render " + "Pages.pdf" + " ");

            if (!resultPages.Item1)
            {
                if (result != null && resultPages.Item2 != "Cancel")
                {
                    ShowProgressStatus = false;
                    await DialogService.ShowAlertAsync(resultPages.Item2, AppResources.GarriTix, AppResources.Ok);
                    
                    var createValueDictionary = new Dictionary<string, object> { { "Error", resultPages.Item2 } };
                    LogService.ReportError(new Exception("Error in export photobook to pdf"),createValueDictionary);
                    AnalyticsService.LogEvent("PhotoBookGeneratePdfError");
                    
                    await GoBack();
                }

                ShowProgressStatus = false;
                return;
            }

            if (resultPages.Item2 == "Canceled")
            {
                ShowProgressStatus = false;
                IsValid = false;
                return;
            }

            if (logFireBase)
            {
                AnalyticsService.LogEvent("PhotoBook",
                    "OrderGeneratePdfTime",
                    (DateTime.Now - logFirebase).Hours + ":" + (DateTime.Now - logFirebase).Minutes + ":" +
                    (DateTime.Now - logFirebase).Seconds);
            }

            if (pauseUploading)
            {
                LogService.ConsoleWriteLineDebug( "Log Photobook: App pause while create Pages " + DateTime.Now.ToShortTimeString() + " ");
                return;
            }

            UploadPhotobookState = UploadPhotobookState.PagesExported;
        }

        // Sizes are read again on every run from the stored paths, so progress and page mapping
        // also work after a resume.
        fileSizeCover = 0;
        fileSizePages = 0;

        if (result is not null)
        {
            await using var fs = await new FileResult(result.Item2).OpenReadAsync();
            fileSizeCover = fs.Length;
        }

        if (resultPages is not null)
        {
            await using var fs = await new FileResult(resultPages.Item2).OpenReadAsync();
            fileSizePages += fs.Length;
        }

        // Integer split of the combined size over pages plus cover and back cover; e.g. a 2 MB
        // cover and 10 MB of pages for a 10-page book gives 12 MB / 12 = 1 MB per preview page.
        fakePageSize = (fileSizeCover + fileSizePages) / (CurrentPhotoBook.Pages.Count + 2);

        ProgressPercent = 0;

        //************ Upload Pdf ************
        if (UploadPhotobookState == UploadPhotobookState.PagesExported)
        {
            logFirebase = DateTime.Now;
            ProgressStatus = AppResources.Your_Book_Is_Taking_Shape;
            ProgressSubStatus = AppResources.We_Make_Sure_Your_photo_Book_Is_Exactly_How_And_more;

            await Task.Delay(200);

            // A handle survives a pause; a new one is fetched only when none is held, and then the
            // offsets restart at 0.
            if (fileHandlerResult == null)
            {
                fileHandlerResult = await clubAppPhotoBook.UploadKey();

                position = 0;
                totalBytesRead = 0;
            }

            // A failed or cancelled cover upload drops back to NotStarted, so the next run renders
            // and uploads again from the cover.
            if (result is null || !await UploadChunkedFile(result.Item2, true))
            {
                ShowProgressStatus = false;
                UploadPhotobookState = UploadPhotobookState.NotStarted;

                totalBytesRead = 0;
                position = 0;

                return;
            }

            // UploadChunkedFile also returns true on pause, so this check keeps the state at
            // PagesExported and the saved offset for the resumed run.
            if (pauseUploading)
            {
                LogService.ConsoleWriteLineDebug( "Log Photobook: App pause while Upload covers " + DateTime.Now.ToShortTimeString() + " ");
                return;
            }

            UploadPhotobookState = UploadPhotobookState.CoverUploaded;
            totalBytesRead = 0;
            position = 0;

            if (logFireBase)
            {
                AnalyticsService.LogEvent("PhotoBook",
                    "OrderUploadCoverPdf",
                    (DateTime.Now - logFirebase).Hours + ":" + (DateTime.Now - logFirebase).Minutes + ":" +
                    (DateTime.Now - logFirebase).Seconds);
            }
        }

        if (UploadPhotobookState == UploadPhotobookState.CoverUploaded)
        {
            logFirebase = DateTime.Now;
            ProgressStatus = AppResources.Your_Book_Is_Taking_Shape;
            ProgressSubStatus = AppResources.We_Make_Sure_Your_photo_Book_Is_Exactly_How_And_more;

            await Task.Delay(200);


            if (fileHandlerResult == null)
            {
                fileHandlerResult = await clubAppPhotoBook.UploadKey();

                position = 0;
                totalBytesRead = 0;
            }


            // Same failure and pause handling as the cover upload, plus an analytics event on
            // failure.
            if (resultPages is null || !await UploadChunkedFile(resultPages.Item2, false))
            {
                ShowProgressStatus = false;
                UploadPhotobookState = UploadPhotobookState.NotStarted;
                
                totalBytesRead = 0;
                position = 0;
                
                AnalyticsService.LogEvent("PhotoBookOrderUploadError");
                
                return;
            }
            
            if (pauseUploading)
            {
                LogService.ConsoleWriteLineDebug( "Log Photobook: App pause while Upload Pages " + DateTime.Now.ToShortTimeString() + " ");
                return;
            }

            UploadPhotobookState = UploadPhotobookState.PagesUploadedAllDone;
            
            totalBytesRead = 0;
            position = 0;

            if (logFireBase)
            {
                AnalyticsService.LogEvent("PhotoBook",
                    "OrderUploadPagesPdf",
                    (DateTime.Now - logFirebase).Hours + ":" + (DateTime.Now - logFirebase).Minutes + ":" +
                    (DateTime.Now - logFirebase).Seconds);
            }
        }

        // Shows the first page again after the upload moved the preview through the pages.
        PreviewImage = CurrentPhotoBook.FirstPageImage;
        
        // The cart status text below is set after GotoCheckout returns, also when the sign-on
        // failed.
        await GotoCheckout();

        ProgressStatus = AppResources.Your_Photo_Book_Has_Now_Been_Added_To_Your_Cart;
        ProgressSubStatus = "";
        OnPropertyChanged(nameof(ShowProgressStatusUploading));
        OnPropertyChanged(nameof(ShowProgressStatusUploadingDone));
    }

    private async Task ShowCart()
    {
        await GoToAsync("MyProductsCartView");
    }

    private async Task KeepCreating()
    {
        await GoToAsync("//PhotoBook");
    }

    /// <summary>
    /// Adds the book to the cart and stores the cart item count from the response; on failure shows
    /// the server's error message.
    /// </summary>
    private async Task AddProductToCart()
    {
        var result = await clubAppCart.AddPhotobookToCart(_currentPhotoBook.PhotoBookId);

        if (!result.WasSuccessful || result.Model is null)
        {
            await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
        }
        else
        {
            CartItemsCount = result.Model.Cart_items.Count();
        }
    }

    /// <summary>
    /// Gets a single-sign-on redirect for this photo book and opens it in the external browser with
    /// UTM parameters built from this view model's type name. On failure it shows the error and
    /// leaves the progress panel visible.
    /// </summary>
    private async Task GotoCheckout()
    {
        var res = await clubAppMembers.SingleSignOn("photobook", CurrentPhotoBook.PhotoBookId);

        if (!res.WasSuccessful || res.Model is null)
        {
            await DialogService.ShowAlertAsync(res.ErrorMessage, "Brivano", "Ok");
            return;
        }

        ShowProgressStatus = false;

        AnalyticsService.LogEvent("PhotoBookOrderClick");
        AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "PhotoBookWeb");

        await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(res.Model.RedirectUrl, GetType().Name)));
        KeepScreenOn(false);
    }

    #region BaseViewModel overrides

    /// <summary>
    /// Drops both lifecycle handlers registered in the constructor.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
    }

    public override async Task OnAppearingAsync()
    {
        var firstTimeAppearing = FirstTimeAppearing;

        await Task.FromResult(true);

        // Both branches hide the cart button.
        if (((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.BuyProductsWithMoneyFunction))
        {
            ShowCartIsVisible = false;
        }
        else
        {
            ShowCartIsVisible = false;
        }
    }

    /// <summary>
    /// Uploads one PDF in 1 MB Base64 chunks under fileHandlerResult, each tagged with its start
    /// offset, then calls FinishUpload. Returns true when finished or paused, which callers tell
    /// apart through pauseUploading, and false on a zero book id, empty path, failed chunk, cancel
    /// or exception.
    /// </summary>
    private async Task<bool> UploadChunkedFile(string path, bool isCoverPage)
    {
        try
        {
            if (CurrentPhotoBook.PhotoBookId == 0)
            {
                return false;
            }
            
            await Task.Delay(100); 

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            
            // The file is opened anew on every call; a resumed upload seeks to the saved position
            // below.
            await using var fileStream = await new FileResult(path).OpenReadAsync();

            const int bufferSize = 1024 * 1024; //1024 * 1024 => 1Mb
                        
            var buffer = new byte[bufferSize];
            
            var logTime = DateTime.Now;
            
            var fs = fileStream;

            var fileSize = fs.Length;

            if (position > 0)
            {
                
                LogService.ConsoleWriteLineDebug("Log Photobook: App resume from pause. Goto UploadChunkedFile " + position + " " + DateTime.Now.ToShortTimeString() + " ");
                fs.Position = position;
                // Moves the page counter forward to match the resumed offset without changing the
                // picture; e.g. with 1 MB per page and position at 3.5 MB the counter goes 1, 2, 3
                // and stops at 4.
                while (position > fakeCurrentPageNr * fakePageSize)
                {
                    LogService.ConsoleWriteLineDebug($"Log Photobook: Preview page index is {fakeCurrentPageNr} ");
                    fakeCurrentPageNr++;
                }
            }
                
            int bytesRead;

            do
            {
                // The offset is saved before each read, so a pause at the top of the loop leaves
                // position at the first byte not yet sent.
                position = fs.Position;

                if (pauseUploading)
                {
                    LogService.ConsoleWriteLineDebug("Log Photobook: App pause while Upload UploadChunkedFile " + position + " " + DateTime.Now.ToShortTimeString() + " ");

                    return true;
                }

                bytesRead = await fs.ReadAsync(buffer, 0, buffer.Length);

                // A short read shrinks the buffer so the Base64 data covers only the bytes read;
                // it stays that size for later reads, and the loop ends only after a read returns
                // 0, which sends one empty chunk at the end offset.
                if (bytesRead < buffer.Length)
                {
                    Array.Resize(ref buffer, bytesRead);
                }

                // Advances the preview one page each time the offset passes the next page
                // boundary; an index of Pages.Count or more keeps the last picture.
                if (position > fakeCurrentPageNr * fakePageSize)
                {
                    fakeCurrentPageNr++;
                    LogService.ConsoleWriteLineDebug($"Log Photobook: Preview page index is {fakeCurrentPageNr} ");

                    if (fakeCurrentPageNr < CurrentPhotoBook.Pages.Count)
                    {
                        PreviewImage = CurrentPhotoBook.Pages[fakeCurrentPageNr].PageThumbnailCacheName;
                    }
                }

                // ConfigureAwait(true) resumes on the captured context, so the bound properties
                // set afterwards are updated there.
                var result = await clubAppPhotoBook.UploadChunk(new UploadChunk
                    {
                        FileHandle = fileHandlerResult.Model.ApiResponse,
                        Data = Convert.ToBase64String(buffer),
                        StartAt = position
                    })
                    .ConfigureAwait(true);

                totalBytesRead += bytesRead;

                if (!result.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(AppResources.Something_Went_Wrong_With_The_Upload_And_More, "",
                        AppResources.Ok);

                    return false;
                }

                // Cover bytes count from 0, page bytes on top of the cover size; e.g. a 2 MB cover
                // and 8 MB of pages with 3 MB of pages sent gives (2 + 3) / 10 = 50%.
                CalculateProgress(isCoverPage ? totalBytesRead : fileSizeCover + totalBytesRead,
                    fileSizeCover + fileSizePages);
            } while (bytesRead > 0 && keepUploading);

            LogService.ConsoleWriteLineDebug("Log Photobook: " + (DateTime.Now - logTime).Minutes + " minutes and " + (DateTime.Now - logTime).Seconds + " seconds for upload " + (isCoverPage ? "Cover.pdf" : "Pages.pdf") + " ");

            // After a cancel the server is told to drop the upload, and the handle, offset and
            // preview page are reset before reporting failure.
            if (!keepUploading)
            {
                if (fileHandlerResult.Model is not null)
                {
                    await clubAppPhotoBook.FinishUpload(new UploadChunkMsg
                        {
                            FileHandle = fileHandlerResult.Model.ApiResponse,
                            FileSize = fileSize,
                            CancelUpload = true,
                            photobookId = CurrentPhotoBook.PhotoBookId,
                            IsCoverPage = isCoverPage
                        })
                        .ConfigureAwait(true);
                }

                fileHandlerResult = null;
                position = 0;
                totalBytesRead = 0;
                fakeCurrentPageNr = 1;

                return false;
            }

            // A normal end closes the upload with the full file size; the handle is then cleared
            // so the next file gets its own.
            if (fileHandlerResult.Model is not null)
            {
                await clubAppPhotoBook.FinishUpload(new UploadChunkMsg
                    {
                        FileHandle = fileHandlerResult.Model.ApiResponse,
                        FileSize = fileSize,
                        photobookId = CurrentPhotoBook.PhotoBookId,
                        IsCoverPage = isCoverPage
                    })
                    .ConfigureAwait(true);
            }

            fileHandlerResult = null;
            position = 0;
            totalBytesRead = 0;

            return true;
        }
        catch (Exception ex)
        {
            // Any exception is reported with its stack trace and shown to the user; the method
            // then returns false like the other failures.
            var createValueDictionary = new Dictionary<string, object> { { "Info", "Error in UploadChunkedFile" } };
            if (ex.StackTrace != null) createValueDictionary.Add("Error", ex.StackTrace);
            LogService.ReportError(ex, createValueDictionary);

            await DialogService.ShowAlertAsync(ex.Message, null, AppResources.Ok);

            return false;
        }
    }
    
    /// <summary>
    /// Sets ProgressPercent to completed / total × 100 in floating point; a zero total gives NaN or
    /// infinity rather than an exception.
    /// </summary>
    private void CalculateProgress(long completed, long total)
    {
        var cEx = Convert.ToDouble(completed);
        var tot = Convert.ToDouble(total);

        var div = cEx / tot;

        ProgressPercent = (float)div * 100;
    }

    #region IQueryAttributable
    /// <summary>
    /// Takes the book from the PhotoBookV2 query entry and shows its first page image; an empty
    /// query changes nothing. When the query has entries, the indexer and cast need that key to be
    /// present and hold a PhotoBookV2.
    /// </summary>
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count <= 0)
        {
            return;
        }

        CurrentPhotoBook = (PhotoBookV2)query["PhotoBookV2"];
        PreviewImage = CurrentPhotoBook.FirstPageImage;
        IsLoading = false;
        
        base.ApplyQueryAttributes(query);
    }
    #endregion

    #endregion
}
