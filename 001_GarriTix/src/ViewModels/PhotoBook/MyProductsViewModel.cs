/*
 * Lists a member's photo books and name tags under three tabs: templates for creating a new
 * product, products not yet ordered, and ordered ones. RefreshAsync fetches the books and the cart
 * count from the API. It caches each book's cover-like page image and thumbnail in the private
 * media folder, and regenerates and uploads a thumbnail when one is missing. It then stores the
 * response and reapplies the current tab. SelectedTabAsync filters that stored response into
 * PhotoBooks, so it must run after PhotoBookResponse is set. Commands route taps to navigation,
 * and many routes first pass through a progress view when DownloadImagesNeeded reports images to
 * fetch.
 */
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Helpers;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using GarriTix.Resources.Translations;
using GarriTix.Models;
using System.Windows.Input;
using Acr.UserDialogs;
using GarriTix.Views.PhotoBook;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarriTix.Views.Common;
using System;

namespace GarriTix.ViewModels.PhotoBook
{
    public class MyProductsViewModel : BaseViewModel
    {
        private readonly IPdfGeneratorService pdfGeneratorService;
        private readonly Services.ApiService.IClubAppPhotoBooks clubAppPhotoBook;
        private readonly Services.ApiService.IClubAppCart clubAppCart;
        private readonly ISettingsService settingsService;
        private readonly IMemberService memberService;

        /// <summary>
        /// Builds the three tabs and the fixed list of create-tab templates. GetPageItemWidths is
        /// the only service call here; no books are fetched until RefreshAsync.
        /// </summary>
        public MyProductsViewModel(
            IMemberService memberService,
            Services.ApiService.IClubAppCart clubAppCart,
            IPdfGeneratorService pdfGeneratorService,
            Services.ApiService.IClubAppPhotoBooks clubAppPhotoBook,
            ISettingsService settingsService,
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.memberService = memberService;

            this.clubAppCart = clubAppCart;
            this.clubAppPhotoBook = clubAppPhotoBook;
            this.settingsService = settingsService;
            this.pdfGeneratorService = pdfGeneratorService;

            PhotoBooks = new ObservableCollection<PhotoBookV2>();
            // Registers this collection instance so the binding engine calls
            // ObservableCollectionCallback whenever it accesses the collection from another
            // thread.
            BindingBase.EnableCollectionSynchronization(PhotoBooks, null, ObservableCollectionCallback);

            // Scope holds the ShowPhotobookDetailsType value as an int, and SelectedTabAsync
            // switches on it. The order matters: RefreshAsync picks index 0 (create) when there
            // are no books and index 1 (ongoing) otherwise.
            ProductTabMenuItems = new ObservableCollection<StandardTabModel>
            {
                new() { Name = AppResources.Create_New, Scope  = (int)ShowPhotobookDetailsType.AddPhotobook, IsSelected = false },
                new() { Name = AppResources.Ongoing, Scope  = (int)ShowPhotobookDetailsType.NotOrdered, IsSelected = false },
                new() { Name = AppResources.Ordered, Scope  = (int)ShowPhotobookDetailsType.Ordered, IsSelected = false },
            };

            // Only Item2 is used below, for both the thumbnail width and the height, so the
            // template thumbnails are square.
            System.Tuple<double, double> pageSizeInPixels = clubAppPhotoBook.GetPageItemWidths();

            // Create-tab templates, kept in a field and assigned as-is to PhotoBooks whenever the
            // create tab is selected, so the same instances are reused. The preamble text is taken
            // from the PointsAndMoneyTitle of a freshly constructed PhotoBookV2.
            addProductBooks = new ObservableCollection<PhotoBookV2>
            {
                new() { BookTemplateType = BookTemplateType.PhotobookGeneric, ThumbnailWidth = pageSizeInPixels.Item2, ThumbnailHeight = pageSizeInPixels.Item2, UserCountry = settingsService.UserCountry, Pages = new List<PhotoBookPageV2>{ new PhotoBookPageV2 { PageTemplateType= PageTemplateType.CoverFront, Title=AppResources.Photo_Book, Preamble = new PhotoBookV2().PointsAndMoneyTitle } } },                
            };

            // The name tag template is added only if ShowDemoFeatures is true when the view model
            // is constructed; the list is not rebuilt later.
            if (memberService.ShowDemoFeatures())
            {
                addProductBooks.Add(new() { BookTemplateType = BookTemplateType.NameTagStandard, ThumbnailWidth = pageSizeInPixels.Item2, ThumbnailHeight = pageSizeInPixels.Item2, Pages = new List<PhotoBookPageV2> { new PhotoBookPageV2 { PageTemplateType = PageTemplateType.CoverFront, Title = "Namnlappar", Preamble = "Från 2500 poäng eller 100kr" } } });
            }
        }

        /// <summary>
        /// With showProgress false, the list still updates and the Empty and Error states are still
        /// set. The refresh view, the Initializing state and the Ok state are skipped.
        /// </summary>
        public override async Task RefreshAsync(TsViewState viewState = TsViewState.Loading, bool showProgress = true)
        {
            if (showProgress)
            {
                HideRefreshView = false;
                SetCurrentState(TsViewState.Initializing);
            }
            await Task.Delay(200);

            // Without internet access, all fetching is skipped, but the disk space check and the
            // refresh view reset below still run.
            if (InternetConnectionHelper.InternetAccess(DialogService))
            {
                ShowCartIsVisible = false;

                var result = await clubAppPhotoBook.PhotoBooksV2();
                // A failed cart count shows an alert but does not stop the book list from loading.
                // CartItemsCount then keeps its previous value, which starts at -1.
                var resultCart = await clubAppCart.CartNumberOfItems();
                if (resultCart.WasSuccessful == true )
                {
                    CartItemsCount = resultCart.Model;
                }
                else
                {
                    await DialogService.ShowAlertAsync(resultCart.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
                }
                // Requires both a successful call and a non-null model; otherwise the server's
                // error message is shown through the Error state.
                if (result.WasSuccessful && result.Model != null)
                {
                    try
                    {
                        // Folder where image files are stored under the names given by
                        // ImageCacheName and PageThumbnailCacheName.
                        string localFolderPath = BramezoGlobals.PrivMediaFolder();

                        using ImageDownloader imageDownloader = new();
                        LocalFilesHelper localFilesHelper = new();

                        // Always ensure that the 30x13 name tag images are available in the cache
                        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                        // Screen width in pixels, passed to the preview generator below.
                        var w = mainDisplayInfo.Width;

                        foreach (PhotoBookV2 product in result.Model.PhotoBooks)
                        {
                            var pages = product.Pages;
                            // First throws if a product has neither a CoverFront nor a
                            // NameTag30X13 page. The catch below logs it and skips the remaining
                            // products, but the list is still stored and shown.
                            var coverLike30x13Page = pages.First(x => x.PageTemplateType == PageTemplateType.CoverFront || x.PageTemplateType == PageTemplateType.NameTag30X13);

                            // The main image is saved on every refresh whenever both the cache
                            // name and the image value are present.
                            if (string.IsNullOrEmpty(coverLike30x13Page.ImageCacheName) == false && string.IsNullOrEmpty(coverLike30x13Page.Image) == false)
                                await imageDownloader.SaveMedia(Path.Combine(localFolderPath, coverLike30x13Page.ImageCacheName), coverLike30x13Page.Image);

                            // We need also to look in storage that the image file actually exists, also then recreate
                            var pageThumbnailFileExist = true;
                            // The existence check runs before SaveMedia, so the flag reflects the
                            // disk before this refresh's download. With no thumbnail name or
                            // value, the flag stays true.
                            if (string.IsNullOrEmpty(coverLike30x13Page.PageThumbnailCacheName) == false && string.IsNullOrEmpty(coverLike30x13Page.PageThumbnail) == false)
                            {
                                pageThumbnailFileExist = localFilesHelper.FileExist(Path.Combine(localFolderPath, coverLike30x13Page.PageThumbnailCacheName));
                                await imageDownloader.SaveMedia(Path.Combine(localFolderPath, coverLike30x13Page.PageThumbnailCacheName), coverLike30x13Page.PageThumbnail);
                            }

                            // A thumbnail is regenerated when the page has a main image and either
                            // has no thumbnail value or its thumbnail file was absent before
                            // saving. Example: Image and ImageCacheName set and PageThumbnail
                            // empty gives a regeneration; PageThumbnail set but the file missing
                            // also gives one.
                            if (string.IsNullOrEmpty(coverLike30x13Page.ImageCacheName) == false && string.IsNullOrEmpty(coverLike30x13Page.Image) == false && (string.IsNullOrEmpty(coverLike30x13Page.PageThumbnail) || pageThumbnailFileExist == false))
                            {
                                // Renders the page as a base64 JPEG preview, using the product's
                                // type and the Standard print size.
                                var imageSourceJpegBase64 = await pdfGeneratorService.GetPreviewByte64String(w, coverLike30x13Page, new BookTemplateTypeMetaData(product.ProductType, PrintSize.Standard));

                                // Uploads the page together with the new preview; the second
                                // argument is passed as an empty string.
                                var uploadResponse = await clubAppPhotoBook.SavePhotoBookPage(coverLike30x13Page, "", imageSourceJpegBase64);

                                if (uploadResponse != null && uploadResponse.WasSuccessful && uploadResponse.Model != null)
                                {
                                    // Only CoverFront pages are swapped for the returned page, so
                                    // a NameTag30X13 page picked above is left unchanged in the
                                    // list.
                                    for (int i = 0; i < product.Pages.Count; i++)
                                    {
                                        if (product.Pages[i].PageTemplateType == PageTemplateType.CoverFront)
                                            product.Pages[i] = uploadResponse.Model;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in caching or uploading images are logged only, so the refresh
                        // still goes on to show the list.
                        LogService.ReportError(ex, "PhotoBooksViewModel Download Images Error");
                    }

                    PhotoBookResponse = result.Model;
                    // Empty is set regardless of showProgress, while Ok is set only when progress
                    // was shown.
                    if (PhotoBookResponse.PhotoBooks.Count == 0) { SetCurrentState(TsViewState.Empty); }
                    else if (showProgress)
                        SetCurrentState(TsViewState.Ok);

                    // On the first load the tab is chosen from the book count. After that, the
                    // current tab is reapplied so PhotoBooks is rebuilt from the new response.
                    if (SelectedTab == null)
                    {
                        if (PhotoBookResponse.PhotoBooks.Count == 0)
                            await SelectedTabAsync(productTabMenuItems[0]);
                        else
                            await SelectedTabAsync(productTabMenuItems[1]);
                    }
                    else
                        await SelectedTabAsync(SelectedTab);
                }
                else
                {
                    StateErrorMessage = result.ErrorMessage;
                    SetCurrentState(TsViewState.Error);
                }
            }
            // Writes the free space of the app folder's drive into the global through the out
            // argument. The toast appears only for values strictly between 0 and 300, and 6 is
            // passed as its second argument.
            BramezoGlobals.SetFreeAvailableForAppFolder(out BramezoGlobals.FreeSpaceAppDirDrive);

            if (BramezoGlobals.FreeSpaceAppDirDrive < 300 && BramezoGlobals.FreeSpaceAppDirDrive > 0)
            {
                DialogService.ShowToast(TmResources.Disk_Space_Low_This_May_Affect_The_Stability_And_More, 6);
            }
            // Mirrors the earlier HideRefreshView = false, which also happens only when
            // showProgress is true.
            if (showProgress)
                HideRefreshView = true;
        }


        /// <summary>
        /// On the first appearance, the intro modal is shown once instead of a refresh. The flag is
        /// cleared before the push so the intro is not shown again. Every later appearance
        /// refreshes, so returning from the edit or order views reloads the list.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            if (FirstTimeAppearing)
            {
                await base.OnAppearingAsync();

                if (settingsService.ShowPhotoBookIntro)
                {
                    settingsService.ShowPhotoBookIntro = false;
                    await Shell.Current.Navigation.PushModalAsync(ServiceHelper.GetService<PhotoBooksIntroView>());
                }
                else
                    await RefreshAsync(TsViewState.Initializing);
            }
            else
                await RefreshAsync(TsViewState.Initializing);
        }

        /// <summary>
        /// Each command getter builds a new command object on every read.
        /// </summary>
        public ICommand AddPhotoBookCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand<PhotoBookV2>(async (e) =>
                {
                    await AddPhotoBookAsync(e);
                });
            }
        }

        public ICommand ShowPhotoBookCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand<PhotoBookV2>(async (e) =>
                {
                    await ShowPhotoBookAsync(e);
                });
            }
        }
        /// <summary>
        /// Uses a plain Command with an object parameter; ShowMenuAsync casts that parameter to
        /// PhotoBookV2, so any other type throws an InvalidCastException.
        /// </summary>
        public ICommand PhotoBookMenuCommand
        {
            get
            {
                return new Command(async (e) =>
                {
                    await ShowMenuAsync(e);
                });
            }
        }

        /// <summary>
        /// The command parameter becomes the viewState argument, and showProgress keeps its default
        /// of true.
        /// </summary>
        public ICommand RefreshBooksCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand<TsViewState>(async (e) =>
                {
                    await RefreshAsync(e);
                });
            }
        }

        public ICommand SelectedTabCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand<StandardTabModel>(async (e) =>
                {
                    await SelectedTabAsync(e);
                });
            }
        }

        public ICommand ShowCartCommand
        {
            get
            {
                return new CommunityToolkit.Mvvm.Input.RelayCommand(async () =>
                {
                    await ShowCart();
                });
            }
        }
        private StandardTabModel selectedTab;
        /// <summary>
        /// Set through SelectedTabAsync, which also keeps the IsSelected flags of all tabs
        /// consistent.
        /// </summary>
        public StandardTabModel SelectedTab
        {
            get { return selectedTab; }
            set { SetProperty(ref selectedTab, value); }
        }

        private ObservableCollection<StandardTabModel> productTabMenuItems = new ObservableCollection<StandardTabModel>();
        public ObservableCollection<StandardTabModel> ProductTabMenuItems
        {
            get { return productTabMenuItems; }
            set { SetProperty(ref productTabMenuItems, value); }
        }

        private PhotoBooksV2Response _photoBookResponse = new PhotoBooksV2Response();
        /// <summary>
        /// Holds the last successful fetch, and tab filtering reads it through the backing field.
        /// </summary>
        public PhotoBooksV2Response PhotoBookResponse
        {
            get { return _photoBookResponse; }
            set { SetProperty(ref _photoBookResponse, value); }
        }

        /// <summary>
        /// Stays -1 until a cart count succeeds. ShowCart navigates only above 0, so both -1 and 0
        /// do nothing.
        /// </summary>
        private int cartItemsCount = -1;
        public int CartItemsCount
        {
            get { return cartItemsCount; }
            set { SetProperty(ref cartItemsCount, value); }
        }
        private ObservableCollection<PhotoBookV2> addProductBooks;
        private ObservableCollection<PhotoBookV2> _photoBooks = new ObservableCollection<PhotoBookV2>();
        public ObservableCollection<PhotoBookV2> PhotoBooks
        {
            get { return _photoBooks; }
            set { SetProperty(ref _photoBooks, value); }
        }

        private PhotoBookV2 _selectedPhotoBook;
        public PhotoBookV2 SelectedPhotoBook
        {
            get { return _selectedPhotoBook; }
            set { SetProperty(ref _selectedPhotoBook, value); }
        }

        /// <summary>
        /// True hides the refresh view; RefreshAsync shows it only while a progress refresh is
        /// running.
        /// </summary>
        private bool _hideRefreshView = true;

        public bool HideRefreshView
        {
            get => _hideRefreshView;
            set => SetProperty(ref _hideRefreshView, value);
        }
        private bool showCartIsVisible = true;
        public bool ShowCartIsVisible
        {
            get => showCartIsVisible;
            set => SetProperty(ref showCartIsVisible, value);
        }

        /// <summary>
        /// Opens the cart only when the last fetched count is positive.
        /// </summary>
        private async Task ShowCart()
        {
            if (cartItemsCount > 0)
                await GoToAsync(nameof(MyProductsCartView));
        }

        /// <summary>
        /// A null argument keeps the current tab, while a non-StandardTabModel argument turns
        /// SelectedTab into null through the as cast, and nothing else happens. The method runs
        /// synchronously and returns a completed task.
        /// </summary>
        private Task SelectedTabAsync(object e)
        {            
            if (e != null)
                SelectedTab = e as StandardTabModel;


            if (SelectedTab != null)
            {
                LogService.ConsoleWriteLineDebug("SelectedTabAsync " + SelectedTab.Scope);
                SelectedTab.IsSelected = true;
            }

            if (SelectedTab != null)
            {
                // Other tabs are matched by Name, so tab names must be distinct or a duplicate
                // would keep its selection.
                foreach (var item in ProductTabMenuItems.Where(w => w.Name != SelectedTab.Name))
                {
                    item.IsSelected = false;
                }

            }

            if (SelectedTab != null)
            {
                switch (SelectedTab.Scope)
                {
                    case (int)ShowPhotobookDetailsType.AddPhotobook:
                        // Assigns the shared template collection itself rather than a copy.
                        PhotoBooks = addProductBooks;                        
                        break;
                    case (int)ShowPhotobookDetailsType.NotOrdered:
                        // Builds a fresh collection on each call from the last response, filtered
                        // on HasPlacedOrder.
                        PhotoBooks = new ObservableCollection<PhotoBookV2>(_photoBookResponse.PhotoBooks.Where(x => !x.HasPlacedOrder));                        
                        break;
                    case (int)ShowPhotobookDetailsType.Ordered:
                        PhotoBooks = new ObservableCollection<PhotoBookV2>(_photoBookResponse.PhotoBooks.Where(x => x.HasPlacedOrder));                        
                        break;
                }
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Returns early while IsLoading is set. If DownloadImagesNeeded reports pending images,
        /// the progress view downloads them and then continues to editing. Otherwise photo books
        /// open the edit view and name tags open the page editor at the first page's number; other
        /// product types do not navigate.
        /// </summary>
        private async Task ShowPhotoBookAsync(PhotoBookV2 selectedPhotoBook)
        {
            if (IsLoading)
            {               
                return;
            }

            // Writes the backing field directly, so no property change notification is raised for
            // SelectedPhotoBook.
            _selectedPhotoBook = selectedPhotoBook;
            if (_selectedPhotoBook != null)                    
            {
                var downloadImagesResult = _selectedPhotoBook.DownloadImagesNeeded();
                if (downloadImagesResult.Item1)
                {
                    await GoToAsync(nameof(MyProductsProgressView), new Dictionary<string, object> {
                    {nameof(PhotoBookV2), _selectedPhotoBook },
                    { "DownloadImagesResult", downloadImagesResult },
                    { nameof (MyProductProgressType), MyProductProgressType.DownloadImages },
                    { nameof(MyProductProgressNavNextType), MyProductProgressNavNextType.MyProductEdit } });
                    return;
                }
                else
                {

                    if (_selectedPhotoBook.ProductType == ProductType.Photobook)
                        await GoToAsync(nameof(MyProductsEditView), new Dictionary<string, object> { { nameof(PhotoBookV2), _selectedPhotoBook } });
                    else if (_selectedPhotoBook.ProductType == ProductType.NameTag)
                        await GoToAsync(nameof(MyProductsPageEditView), new Dictionary<string, object> { { "PageNumber", _selectedPhotoBook.Pages.First().PageNumber }
                        , { nameof(PhotoBookV2), _selectedPhotoBook } });
                }
            }
            IsLoading = false;
        }
        /// <summary>
        /// Passes the tapped template to the create-template view; a null argument does nothing.
        /// </summary>
        private async Task AddPhotoBookAsync(PhotoBookV2 selectedPhotoBook)
        {            
            if (selectedPhotoBook != null)
            {                
                await GoToAsync(nameof(MyProductsCreateTemplateView), new Dictionary<string, object> { { nameof(PhotoBookV2), selectedPhotoBook } });
            }
        }

        /// <summary>
        /// The sheet's result is compared with the button label strings, so the labels must differ.
        /// If two resources shared the same text, the first matching branch would win.
        /// </summary>
        private async Task ShowMenuAsync(object e)
        {
            PhotoBookV2 selPhotobook = (PhotoBookV2)e;
            var res = "";

            string cancel = AppResources.GarriTix;
            string preview = AppResources.Preview;
            string shareCovers = AppResources.Export_Covers;
            string sharePages = AppResources.Export_Pages;
            string deleteProduct = AppResources.Delete_Photo_Book;
            string duplicatePhotobook = AppResources.Duplicate_Photobook;
            string orderPhotobook = AppResources.Order_Photo_Book;

             ExportPdfTarget exportPdfTarget = ExportPdfTarget.CoversAndPagesNoValidation;

            // Computed once before the sheet opens and reused by both the preview/export branch
            // and the order branch.
            var resultImages = selPhotobook.DownloadImagesNeeded();

            var actionSheetButtons = new List<string>();
            actionSheetButtons.Add(preview);

            // Duplicate is offered always when the flag is false. When it is true, only books with
            // fewer than 24 pages get the option; for example, a 24-page book gets none.
            if (BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12 == false)
            {
                actionSheetButtons.Add(duplicatePhotobook);
            }
            else
            {
                if (selPhotobook.Pages.Count < 24)
                    actionSheetButtons.Add(duplicatePhotobook);
            }

            // Order appears only when AllPagesDoneAndEnoughPoints is true.
            if (selPhotobook.AllPagesDoneAndEnoughPoints) actionSheetButtons.Add(orderPhotobook);

            if (memberService.ShowDemoFeatures())
            {
                actionSheetButtons.Add(shareCovers);
                actionSheetButtons.Add(sharePages);
            }
              

            res = await DialogService.ShowActionSheetAsync(cancel, AppResources.Cancel, deleteProduct, actionSheetButtons.ToArray());
            if (res.Equals(preview) || res.Equals(shareCovers) || res.Equals(sharePages))
            {                
                // Maps preview to CoversAndPagesNoValidation, covers to Covers, and pages to
                // Pages.
                exportPdfTarget = res.Equals(preview) ? ExportPdfTarget.CoversAndPagesNoValidation:  res.Equals(shareCovers) ? ExportPdfTarget.Covers : ExportPdfTarget.Pages;
                
                // With pending images, the progress view downloads first and then continues to the
                // export preview; otherwise it exports directly.
                if (resultImages.Item1)
                {
                    await GoToAsync(nameof(MyProductsProgressView), new Dictionary<string, object> {
                        {nameof(PhotoBookV2), selPhotobook },
                        { "DownloadImagesResult", resultImages },
                        { nameof (MyProductProgressType), MyProductProgressType.DownloadImages },
                        { nameof(MyProductProgressNavNextType), MyProductProgressNavNextType.FromDownloadToExportPreview },
                        { nameof (ExportPdfTarget), exportPdfTarget } });
                }
                else
                {
                    await GoToAsync(nameof(MyProductsProgressView), new Dictionary<string, object> {
                        {nameof(PhotoBookV2), selPhotobook },
                        { nameof (ExportPdfTarget), exportPdfTarget },
                        { nameof (MyProductProgressType), MyProductProgressType.ExportForPreview },
                        { nameof(MyProductProgressNavNextType), MyProductProgressNavNextType.None } });
                }
            }
            else if (res.Equals(deleteProduct))
            {
                await GoToAsync(nameof(PhotoBookRemoveView), new Dictionary<string, object> { { nameof(PhotoBookV2), selPhotobook } });
            }
            else if (res.Equals(duplicatePhotobook))
            {
                await DupliceraAsync(selPhotobook);
            }
            else if (res.Equals(orderPhotobook))
            {
                // Ordering is reported as closed when LatestAppVersionIs4_0_11 is true, or when
                // LatestAppVersionIsLaterThen4_0_12 is false and the book has fewer than 24 pages.
                // For example, with both flags false, a 20-page book is blocked and a 24-page book
                // continues.
                if (BramezoGlobals.BackendStatus.LatestAppVersionIs4_0_11 == true || (BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12 == false && selPhotobook.Pages.Count < 24) )
                {
                    await DialogService.ShowAlertAsync(AppResources.Ordering_Photo_Books_Is_Currently_Closed, AppResources.GarriTix, AppResources.Ok);
                    return;
                }

                // Stops when the cart already holds this PhotoBookId, or when the cart fetch
                // reports failure. A successful fetch with a null model continues to ordering.
                var resultCart = await clubAppCart.CartGet();
                if (resultCart != null && resultCart.WasSuccessful && resultCart.Model != null)
                {
                    if (resultCart.Model.Cart_items.Exists(x => x.PhotobookId == selPhotobook.PhotoBookId))
                    {
                        await DialogService.ShowAlertAsync(AppResources.This_Product_Is_Already_In_The_Shopping_Cart_You_Cannot_Add_It_Again, AppResources.GarriTix, AppResources.Ok);
                        return;
                    }
                }
                else if (resultCart.WasSuccessful == false)
                {
                    await DialogService.ShowAlertAsync(resultCart.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
                    return;
                }

                // exportPdfTarget still holds its initial CoversAndPagesNoValidation here. After
                // downloading, the progress view continues to ordering through
                // FromDownloadToOrder.
                if (resultImages.Item1)
                {
                    await GoToAsync(nameof(MyProductsProgressView), new Dictionary<string, object> {
                        {nameof(PhotoBookV2), selPhotobook },
                        { "DownloadImagesResult", resultImages },
                        { nameof (MyProductProgressType), MyProductProgressType.DownloadImages },
                        { nameof(MyProductProgressNavNextType), MyProductProgressNavNextType.FromDownloadToOrder },
                        { nameof (ExportPdfTarget), exportPdfTarget } });
                }
                else
                {
                    await GoToAsync(nameof(MyProductsOrderView), new Dictionary<string, object> { { nameof(PhotoBookV2), selPhotobook } });
                }
            }
        }

        /// <summary>
        /// The progress dialog is handed to CopyPhotoBook and disposed in the finally block, even
        /// when the copy throws. A failed copy shows the Error state. On success, any non-empty
        /// message in Item2 is shown first, and then a full refresh with progress makes the copy
        /// appear in the list.
        /// </summary>
        private async Task DupliceraAsync(PhotoBookV2 selPhotobook)
        {
            ProgressDialog dlg = (ProgressDialog)DialogService.GetProgress("");
            try
            {
                var result = await clubAppPhotoBook.CopyPhotoBook(selPhotobook.PhotoBookId, dlg);
                if (result.WasSuccessful == false || result.Model == null)
                {
                    StateErrorMessage = result.ErrorMessage;
                    SetCurrentState(TsViewState.Error);
                }
                else
                {
                    if (string.IsNullOrEmpty(result.Model.Item2) == false)
                        await DialogService.ShowAlertAsync(result.Model.Item2, AppResources.GarriTix, AppResources.Ok);

                    await RefreshAsync();
                }
            }
            finally { dlg?.Dispose(); }
        }
    }
}
