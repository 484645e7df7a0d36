/*
 * Runs a progress screen for a photo book product in one of two modes, picked from the navigation
 * query. One mode downloads page images and thumbnails, then moves on to editing, ordering or
 * export. The other renders the product to a PDF and opens, shares or shows the file.
 * ApplyQueryAttributes calls DownloadImages or ExportProduct, and DownloadImages can hand straight
 * on to ExportProduct. Both report through Progress<int> callbacks into CalculateProgress, which
 * sets the bound ProgressProcent. The resumeProgress flag is shared state: CancelAsync clears it,
 * and the download loop checks it before each page.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using System.Collections.Generic;
using System.Windows.Input;
using EvriLia.Maui.Helpers;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook
{
	public class MyProductsProgressViewModel : BaseViewModel
	{

        private readonly IMemberService memberService;
        private readonly IPdfGeneratorService pdfGeneratorService;
        private readonly IClubAppPhotoBooks clubAppPhotoBook;
        private bool showProgressStatus;
        private float progressProcent;
        private string progressStatus = "";
        private string progressSubStatus = "";
        /// <summary>
        /// Embedded resource path shown as the preview until a download or export assigns a page
        /// image.
        /// </summary>
        private string _previewImage = "GarriTix.Resources.EmbeddedImages.photopage_coverfront.jpeg";
        /// <summary>
        /// Set back to true at the start of DownloadImages and cleared by CancelAsync. Only the
        /// download loop reads it, so clearing it never stops ExportProduct directly.
        /// </summary>
        private bool resumeProgress = true;

        public MyProductsProgressViewModel(IClubAppPhotoBooks clubAppPhotoBook, IPdfGeneratorService pdfGeneratorService, IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.pdfGeneratorService = pdfGeneratorService;
            this.memberService = memberService;
            this.clubAppPhotoBook = clubAppPhotoBook;
        }

        /// <summary>
        /// Runs as async void, so exceptions escape to the caller's context. A missing key or a
        /// wrong value type makes the indexer or cast throw. An empty query skips all work and also
        /// skips the base call. A status type of 1 means download, 2 means export, and any other
        /// value does nothing except call base.
        /// </summary>
        public override async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                var myProductStatusType = (int)query["MyProductProgressType"];
                var myProductProgressNavNextType = (int)query["MyProductProgressNavNextType"];
                var photoBook = (PhotoBookV2)query["PhotoBookV2"];

                if (myProductStatusType == 1)
                {
                    // Item2 is the progress denominator, and Item3 lists the page indices that
                    // count toward progress.
                    var resultDownloadImages = (Tuple<bool, int, List<int>>)query["DownloadImagesResult"];
                    // Defaults to File; the query's target is read only when the download is meant
                    // to chain into export.
                    int exportPdfTarget = (int)ExportPdfTarget.File;
                    if (myProductProgressNavNextType == (int)MyProductProgressNavNextType.FromDownloadToExportPreview)
                    {
                        exportPdfTarget = (int)query["ExportPdfTarget"];
                    }

                    await DownloadImages(photoBook, resultDownloadImages, (MyProductProgressNavNextType)myProductProgressNavNextType, (ExportPdfTarget)exportPdfTarget);
                }
                else if (myProductStatusType == 2)
                {
                    var pdfExportType = (int)query["ExportPdfTarget"];
                    await ExportProduct((ExportPdfTarget)pdfExportType, photoBook, (MyProductProgressNavNextType)myProductProgressNavNextType);
                }

                // Reached only after the awaited download or export has finished, including any
                // navigation those methods performed.
                base.ApplyQueryAttributes(query);

            }
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
        }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand CancelCommand => new Command(() => CancelAsync());

        /// <summary>
        /// Runs synchronously despite its name. The download loop stops at its next page check, and
        /// the message lets any subscriber abort PDF rendering.
        /// </summary>
        private void CancelAsync()
        {
            resumeProgress = false;
            WeakReferenceMessenger.Default.Send(new CancelRenderPdfMessage(true));
        }

        public bool ShowProgressStatus
        {
            get => showProgressStatus;
            set
            {
                SetProperty(ref showProgressStatus, value);
            }
        }

        public string ProgressStatus
        {
            get => progressStatus;
            set
            {
                SetProperty(ref progressStatus, value);
            }
        }

        public string ProgressSubStatus
        {
            get => progressSubStatus;
            set
            {
                SetProperty(ref progressSubStatus, value);
            }
        }

        public string PreviewImage
        {
            get => _previewImage;
            set
            {
                // Logs every assignment, even when the value is unchanged and no change
                // notification follows.
                Console.WriteLine("Bild " + value);
                if (value != _previewImage)
                {
                    SetProperty(ref _previewImage, value);
                }
            }
        }

        public float ProgressProcent
        {
            get => progressProcent;
            set
            {
                SetProperty(ref progressProcent, value);
            }
        }

        private async Task<bool> DownloadImages(PhotoBookV2 product, Tuple<bool, int, List<int>> resultDownloadImages, MyProductProgressNavNextType myProductProgressNavNextType, ExportPdfTarget exportPdfTarget)
        {
            var mediaPath = BramezoGlobals.PrivMediaFolder();
            // Raw display width, passed to preview generation so thumbnails are rendered at the
            // device's size.
            var displayWidth = DeviceDisplay.Current.MainDisplayInfo.Width;
            resumeProgress = true;
            var errorsPages = new List<PhotoBookPageV2>();
            SetCurrentState(TsViewState.Loading);
            ShowProgressStatus = true;
            ProgressStatus = AppResources.Downloading_Your_Images;
            ProgressSubStatus = AppResources.We_Will_Retrieve_Your_Photos_That_Are_Missing_From_This_Device_And_More;
            // Yields briefly so the loading state and status texts can appear before the loop
            // starts.
            await Task.Delay(200);

            int totalpages = resultDownloadImages.Item2;

            // Progress<T> posts callbacks to the context captured here, so ProgressProcent updates
            // on that context rather than inside the loop.
            IProgress<int> progress = new Progress<int>(currentItem =>
            {
                CalculateProgress(currentItem, totalpages);
            });
            await Task.Delay(100);

            // Advanced only for indices listed in Item3, so it counts relevant pages rather than
            // loop iterations.
            int count = 0;
            using (var imgDown = new ImageDownloader())
            {
                var fileHelper = new LocalFilesHelper();
                string imagefileName = "";
                // Each page is processed inside its own try block, so one failure is recorded and
                // the loop continues with the next page.
                for (int i = 0; i < product.Pages.Count(); i++)
                {
                    try
                    {
                        // A cancel navigates back and returns at once, skipping the error dialog
                        // and the follow-up navigation.
                        if (!resumeProgress)
                        {
                            await GoBack();
                            return true;
                        }

                        // The main image is fetched whenever both its cache name and source are
                        // set, with no check for an existing file.
                        if (!string.IsNullOrEmpty(product.Pages[i].ImageCacheName) && !string.IsNullOrEmpty(product.Pages[i].Image))
                        {
                            //Image
                            await imgDown.SaveMedia(Path.Combine(mediaPath, product.Pages[i].ImageCacheName), product.Pages[i].Image);
                        }

                        // Holds the thumbnail's existence before any download. A thumbnail fetched
                        // just now still leaves this false, which triggers regeneration further
                        // down.
                        var previewExist = true;
                        if (!string.IsNullOrEmpty(product.Pages[i].PageThumbnailCacheName) && !string.IsNullOrEmpty(product.Pages[i].PageThumbnail))
                        {
                            previewExist = fileHelper.FileExist(Path.Combine(mediaPath, product.Pages[i].PageThumbnailCacheName));
                            if (!previewExist)
                            {
                                await imgDown.SaveMedia(Path.Combine(mediaPath, product.Pages[i].PageThumbnailCacheName), product.Pages[i].PageThumbnail);
                            }
                            // Only set when the page has thumbnail data, so a page without it
                            // keeps showing the previous page's thumbnail.
                            imagefileName = product.Pages[i].PageThumbnailCacheName;
                        }

                        if (!string.IsNullOrEmpty(product.Pages[i].ImageCacheName) && !string.IsNullOrEmpty(product.Pages[i].Image))
                        {
                            // Regenerates the preview for image pages that have no thumbnail
                            // source or whose thumbnail file was missing at the start of this
                            // iteration.
                            if (string.IsNullOrEmpty(product.Pages[i].PageThumbnail) || !previewExist)
                            {
                                //Generate preview
                                var imgByte64String = await pdfGeneratorService.GetPreviewByte64String(displayWidth, product.Pages[i], new BookTemplateTypeMetaData(product.ProductType, PrintSize.Standard, false));
                                // Saves the page with the generated preview. On success, the
                                // returned model replaces the page in product, so later steps use
                                // the server's version.
                                var res = await clubAppPhotoBook.SavePhotoBookPage(product.Pages[i], "", imgByte64String);
                                if (res != null && res.WasSuccessful && res.Model != null)
                                {
                                    product.Pages[i] = res.Model;
                                    imagefileName = product.Pages[i].PageThumbnailCacheName;
                                }

                            }
                        }

                        PreviewImage = imagefileName;
                    }
                    catch (Exception exc)
                    {
                        // The failed page is logged and collected for the summary dialog; any
                        // image work done before the failure is kept.
                        LogService.ReportError(exc, "Download Photobook images");
                        errorsPages.Add(product.Pages[i]);
                    }

                    // Reports the count before incrementing it. With Item2 = 2 and Item3 = {0, 2},
                    // index 0 reports 0 (0 %) and index 2 reports 1 (50 %).
                    if (resultDownloadImages.Item3.Contains(i))
                        progress.Report(count++);
                    await Task.Delay(100);
                }

            }
      
            ShowProgressStatus = false;

            if (errorsPages.Count > 0)
            {
                // For failed pages numbered 3 and 7 this builds "[3], [7]".
                string failedPagesNumbers = "";

                for (int i = 0; i < errorsPages.Count; i++)
                {
                    failedPagesNumbers += $"[{errorsPages[i].PageNumber}]";

                    if (i < errorsPages.Count - 1)
                    {
                        failedPagesNumbers += ", ";
                    }
                }

                await DialogService.ShowAlertAsync(string.Format(AppResources.Failed_To_Retrieve_Amount_Images_And_More, errorsPages.Count, failedPagesNumbers), AppResources.GarriTix, AppResources.Ok);
            }

            switch (myProductProgressNavNextType)
            {
                case MyProductProgressNavNextType.MyProductEdit:
                    // Product types other than Photobook and NameTag cause no navigation in this
                    // branch.
                    if (product.ProductType == ProductType.Photobook)
                    {
                        await GoToAsync("MyProductsEditView",
                            new Dictionary<string, object>
                            {
                                { "PhotoBookV2", product }
                            });
                    }
                    else if (product.ProductType == ProductType.NameTag)
                    {
                        await GoToAsync("MyProductsPageEditView",
                            new Dictionary<string, object>
                            {
                                { "PageNumber", product.Pages.First().PageNumber },
                                { "PhotoBookV2", product }
                            });
                    }
                    break;
                case MyProductProgressNavNextType.FromDownloadToExportPreview:
                    // Stays on this screen and reuses it for rendering, so the download status is
                    // replaced by the render status.
                    await ExportProduct(exportPdfTarget, product, myProductProgressNavNextType);
                    break;
                case MyProductProgressNavNextType.FromDownloadToOrder:
                    await GoToAsync("MyProductsOrderView",
                        new Dictionary<string, object>
                        {
                            { "PhotoBookV2", product }
                        });
                    break;
                default: break;
            }
            // The export path manages the navigation stack itself, so the progress page is removed
            // here only for the other targets.
            if (myProductProgressNavNextType != MyProductProgressNavNextType.FromDownloadToExportPreview)
                RemovePreviousPage();

            return true;
        }



        private async Task<bool> ExportProduct(ExportPdfTarget exportPdfTarget, PhotoBookV2 product, MyProductProgressNavNextType myProductProgressNavNextType)
        {
            ShowProgressStatus = true;
            PreviewImage = product.FirstPageImage;
            ProgressProcent = 0;
            ProgressStatus = AppResources.Render_Photobook;
            ProgressSubStatus = AppResources.Your_Design_Is_Currently_Being_Processed_And_Saved_And_More;

            await Task.Delay(200);

            

            // Empty pages are left out of the denominator. With 10 pages, 2 of them empty, a
            // report of 4 gives 50 %.
            var totalpages = product.Pages.Count(x => x.PageTemplateType != PageTemplateType.EmptyPage);

            IProgress<int> progress = new Progress<int>(currentItem =>
            {
                CalculateProgress(currentItem, totalpages);
            });

            // Item1 marks success. Item2 carries a message or "Cancel" on failure, and a file path
            // or "Canceled" on success.
            var result = await pdfGeneratorService.GeneratePdf(product, exportPdfTarget, progress);
            ShowProgressStatus = false;
            if (result.Item1 == false)
            {
                // A "Cancel" result suppresses the alert, logging and analytics, but still
                // navigates back.
                if (result.Item2 != "Cancel")
                {
                    await DialogService.ShowAlertAsync(result.Item2, AppResources.GarriTix, AppResources.Ok);
                    var d = new Dictionary<string, object>
                    {
                        { "Typ", result.Item2 }
                    };
                    LogService.ReportError(new Exception("Error or Cancel in export photobook to pdf"), d);
                    AnalyticsService.LogEvent("PhotoBookGeneratePdfError");

                }
                await GoBack();
                ShowProgressStatus = false;
                IsValid = false;
                return false;
            }
            else
            {
                // A successful result can still signal cancellation through this separate string,
                // and it is handled like a failure.
                if (result.Item2 == "Canceled")
                {
                    await GoBack();
                    ShowProgressStatus = false;
                    IsValid = false;
                    return false;
                }

                // The share sheet opens only when demo features are enabled and the target is
                // Share or File.
                if (memberService.ShowDemoFeatures() && (exportPdfTarget == ExportPdfTarget.Share || exportPdfTarget == ExportPdfTarget.File))
                {
                    await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(new ShareFileRequest
                    {
                        Title = "Share photobook file",
                        File = new ShareFile(result.Item2)
                    }); ;
                }

                // Android opens the file in an external app and returns to the previous page.
                // Other platforms show it in PdfView and drop this progress page from the stack.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new OpenFileRequest()
                    {
                        File = new ReadOnlyFile(result.Item2)
                    });
                    await GoBack();
                }
                else
                {
                    await GoToAsync("PdfView",
                        new Dictionary<string, object>
                        {
                            { "Path", result.Item2 }
                        });
                    RemovePreviousPage();
                }
                return true;
            }
        }

        /// <summary>
        /// Turns a completed count into a percentage: 3 of 12 gives 0.25, then 25. Division is done
        /// in double, so a total of zero gives NaN or infinity rather than throwing.
        /// </summary>
        private void CalculateProgress(long completed, long total)
        {
            var converted = Convert.ToDouble(completed);
            var max = Convert.ToDouble(total);
            var percentValue = converted / max;
            ProgressProcent = (float)(percentValue) * 100;
        }
    }
}
