/*
 * Drives the edit screen of one photo book. The book arrives through the navigation query and its
 * pages are copied into PagesObservable for display. From there the user can open a page for
 * editing, start an order, preview, export, delete or duplicate the book, and reorder pages by
 * drag and drop. Every server reload replaces CurrentPhotoBook and PagesObservable together, so
 * the list always reflects the latest fetched book. IsLoading guards against page taps and new
 * drops while a reorder is in progress, and OnItemDropped depends on OnItemDragged having flagged
 * the dragged page first.
 */
#region Using directives

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GarriTix.Helpers;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views;
using GarriTix.Views.PhotoBook;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using EvriLia.Maui.Models;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using AppResources = GarriTix.Resources.Translations.AppResources;

#endregion

namespace GarriTix.ViewModels.PhotoBook
{
    public class MyProductsEditViewModel : BaseViewModel
    {
        #region private varables

        /// <summary>
        /// Dependencies are injected through the constructor and are never reassigned.
        /// </summary>
        private readonly IClubAppCart clubAppCart;
        private readonly IClubAppMembers clubAppMembers;
        private readonly IClubAppPhotoBooks clubAppPhotoBook;
        private readonly IPdfGeneratorService pdfGeneratorService;
        private readonly ISettingsService settingsService;
        private readonly IClubAppPointsShop clubAppPointsShop;
        private readonly IMemberService memberService;

        #endregion private varables

        #region constructor

        public MyProductsEditViewModel(IClubAppCart clubAppCart,
                                        IMemberService memberService,
                                        ISettingsService settingsService,
                                        IClubAppPhotoBooks clubAppPhotoBook,
                                        IClubAppMembers clubAppMembers,
                                        IPdfGeneratorService pdfGeneratorService,
                                        IClubAppPointsShop clubAppPointsShop,
                                        IDialogService dialogService,
                                        IAnalyticsService analyticsService,
                                        IInternetConnectionHelper internetConnectionHelper,
                                        ILogService logService,
                                        IPlatformFunctions platformFunctions)

           : base(dialogService,
                  analyticsService,
                  internetConnectionHelper,
                  logService,
                  platformFunctions)
        {
            // The empty book keeps CurrentPhotoBook non-null before ApplyQueryAttributes supplies
            // the real one, so the null check in RefreshAsync passes from the start.
            _currentPhotoBook = new PhotoBookV2();
            _pagesObservable = new ObservableCollection<PhotoBookPageV2>();
            // The view stays in Loading until a non-empty query delivers the book.
            SetCurrentState(TsViewState.Loading);
            this.ShowNavbarBackButton = true;
            this.clubAppCart = clubAppCart;
            this.settingsService = settingsService;
            this.clubAppPhotoBook = clubAppPhotoBook;
            this.clubAppMembers = clubAppMembers;
            this.pdfGeneratorService = pdfGeneratorService;
            this.clubAppPointsShop = clubAppPointsShop;
            this.memberService = memberService;
            PagesObservable = new ObservableCollection<PhotoBookPageV2>();
            // Registers this collection instance with MAUI bindings, using
            // ObservableCollectionCallback as the access callback for updates from other threads.
            BindingBase.EnableCollectionSynchronization(PagesObservable, null, ObservableCollectionCallback);
        }
        #endregion constructor

        #region overrides

        /// <summary>
        /// Only a non-empty query is processed, and it must contain the "PhotoBookV2" key; a
        /// missing key throws. An empty query leaves the view in Loading and skips the base call.
        /// </summary>
        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                // Get results from previous view if any...
                PhotoBookV2 photoBook = (PhotoBookV2)query["PhotoBookV2"];
                CurrentPhotoBook = photoBook;
                // FirstPageImage is computed from CurrentPhotoBook, and SetProperty only notifies
                // CurrentPhotoBook itself, so this dependent property is raised by hand.
                OnPropertyChanged("FirstPageImage");
                // The list gets a new collection holding the book's pages rather than the Pages
                // list itself.
                PagesObservable = new ObservableCollection<PhotoBookPageV2>(CurrentPhotoBook.Pages);

                SetCurrentState(TsViewState.Normal);
                base.ApplyQueryAttributes(query);
            }
        }
        #endregion overrides

        #region commands
        /// <summary>
        /// This is the action code of the select command - handles a selection of displayed page to edit.
        /// </summary>
        /// <param name="e"></param>
        private async Task InitListItemSelectCommand(object e)
        {
            // IsLoading is true while a drop is being processed, so taps on pages are ignored
            // during a reorder.
            if (e == null)
                return;
            //check for other selects            
            if (IsLoading)
                return;
            // The cast throws if the selected item is not a PhotoBookPageV2.
            var templatePage = (PhotoBookPageV2)e;
            // EmptyPage is the same page type that PrintProductPageTemplateSelector draws with the
            // blank template.
            if (templatePage.PageTemplateType == PageTemplateType.EmptyPage)
                return; //cant edit front or back cover...
            // The edit view receives both the page number and the whole book, not the single page.
            await GoToAsync(nameof(MyProductsPageEditView), new Dictionary<string, object> { { "PageNumber", templatePage.PageNumber }, { "PhotoBookV2", CurrentPhotoBook } });
            return;
        }

        /// <summary>
        /// Each read of this property builds a new Command around the async handler.
        /// </summary>
        public ICommand ListItemSelectCommand => new Command(async e => { await InitListItemSelectCommand(e); });

        /// <summary>
        /// Handles the OrderEditCommand. - This command initiates the process of ordering a book
        /// </summary>
        private async Task OrderEditAsync()
        {
            // Ordering is blocked when the backend reports LatestAppVersionIs4_0_11, or when it is
            // not later than 4_0_12 and the book has fewer than 24 pages. For example, a 20-page
            // book under a not-later status gets the alert, while a 24-page book continues.
            if (BramezoGlobals.BackendStatus.LatestAppVersionIs4_0_11 ||
                (!BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12 && CurrentPhotoBook.Pages.Count < 24))
            {
                await DialogService.ShowAlertAsync(AppResources.Ordering_Photo_Books_Is_Currently_Closed, AppResources.GarriTix, AppResources.Ok);
                return;
            }
            // When pages are not all done or points are insufficient, nothing happens and no
            // message is shown.
            if (CurrentPhotoBook?.AllPagesDoneAndEnoughPoints == true)
            {

                // The cart is only checked when the backend module bitmask includes
                // BuyProductsWithMoneyFunction.
                if (((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.BuyProductsWithMoneyFunction))
                {
                    var response = await clubAppCart.CartGet();
                    if (response != null && response.WasSuccessful && response.Model != null)
                    {
                        // A book already in the cart, matched by PhotobookId, cannot be added
                        // again.
                        if (response.Model.Cart_items.Exists(x => x.PhotobookId == _currentPhotoBook.PhotoBookId))
                        {
                            await DialogService.ShowAlertAsync(AppResources.This_Product_Is_Already_In_The_Shopping_Cart_You_Cannot_Add_It_Again, AppResources.GarriTix, AppResources.Ok);
                            return;
                        }
                    }
                    else if (!response.WasSuccessful)
                    {
                        await DialogService.ShowAlertAsync(response.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
                        return;
                    }
                }

                // This view model is passed as ParentViewModel along with the book.
                await GoToAsync(nameof(MyProductsOrderView), new Dictionary<string, object> { { "PhotoBookV2", _currentPhotoBook }, { "ParentViewModel", this } });
            }
        }

        /// <summary>
        /// Duplicates the current PhotoBook.
        /// </summary>
        private async Task DupliceraAsync()
        {
            // The progress dialog is handed to CopyPhotoBook and disposed on every exit from the
            // using block, including the early error return. The cast fails if GetProgress returns
            // a different type.
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
                // Create a duplicate photoboke #3928
                var result = await clubAppPhotoBook.CopyPhotoBook(CurrentPhotoBook.PhotoBookId, dlg);
                // Any failure puts the whole view into the Error state with the server message,
                // without opening a dialog.
                if (!result.WasSuccessful || result.Model == null)
                {
                    StateErrorMessage = result.ErrorMessage;
                    SetCurrentState(TsViewState.Error);
                    return;
                }

                // Item2 is an optional message shown before the screen reloads. Item1 is the id
                // passed to ReloadPhotobook, so the screen switches to showing that book.
                if (!string.IsNullOrEmpty(result.Model.Item2))
                {
                    await DialogService.ShowAlertAsync(result.Model.Item2, AppResources.GarriTix, AppResources.Ok);
                }
                // Reload photobook
                await ReloadPhotobook(TsViewState.Loading, result.Model.Item1);
            }
        }

        public ICommand OrderEditCommand => new Command(async () => { await OrderEditAsync(); });

        public ICommand DupliceraEditCommand => new Command(async () => { await DupliceraAsync(); });

        public ICommand ExportPhotoBookCommand => new Command(async () => { await ShowMenuAsync(); });

        #endregion commands

        #region properties
        private PhotoBookV2 _currentPhotoBook;
        /// <summary>
        /// Get the current photobook.
        /// </summary>
        public PhotoBookV2 CurrentPhotoBook { get => _currentPhotoBook; set => SetProperty(ref _currentPhotoBook, value); }

        /// <summary>
        /// Falls back to an embedded cover image resource only when the book is null.
        /// </summary>
        public string FirstPageImage => CurrentPhotoBook == null ? "GarriTix.Resources.EmbeddedImages.photopage_coverfront.jpeg" : CurrentPhotoBook.FirstPageImage;

        private ObservableCollection<PhotoBookPageV2> _pagesObservable;
        /// <summary>
        /// The collection is replaced wholesale on each load rather than edited item by item.
        /// </summary>
        public ObservableCollection<PhotoBookPageV2> PagesObservable { get => _pagesObservable; set => SetProperty(ref _pagesObservable, value); }
        #endregion properties

        /// <summary>
        /// Override the buttom bar behaviour when navigating back in time.
        /// </summary>
        /// <value>The nav back command.</value>
        public override ICommand NavBackCommand => new Command(async () => { await NavBackAsync(); });


        #region  refresh

        /// <summary>
        /// This is the refresh action method...
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="viewState">View state.</param>
        /// <param name="showProgress">If set to <c>true</c> show progress.</param>
        public override async Task RefreshAsync(TsViewState viewState, bool showProgress = true)
        {
            // Refreshes only when InternetAccess reports a connection and a book is present.
            // Otherwise the current state is left untouched.
            if (InternetConnectionHelper.InternetAccess(DialogService, true) && CurrentPhotoBook != null)
            {
                // The caller's state is shown during the fetch; ReloadPhotobook always finishes in
                // either Normal or Error.
                SetCurrentState(viewState);
                await ReloadPhotobook(viewState, CurrentPhotoBook.PhotoBookId);
            }
        }

        /// <summary>
        /// This method Re-gets the photo book , and populates the ui.
        /// </summary>
        /// <param name="viewState"></param>
        /// <param name="photoBookId"></param>
        /// <returns></returns>
        private async Task ReloadPhotobook(object viewState, int photoBookId)
        {
            // The book and the points balance are fetched one after the other, and the points call
            // runs even if the book request fails.
            var photoBookResponse = await clubAppPhotoBook.PhotoBookV2(photoBookId);
            int points = await clubAppPointsShop.GetCurrentPoints();
            if (!photoBookResponse.WasSuccessful || photoBookResponse.Model == null)
            {
                StateErrorMessage = photoBookResponse.ErrorMessage;
                SetCurrentState(TsViewState.Error);
                return;
            }
            // Points are set on the fetched model before it becomes CurrentPhotoBook, so bindings
            // already see the balance when the book change is announced.
            photoBookResponse.Model.BrivanoPoints = points;
            CurrentPhotoBook = photoBookResponse.Model;
            // Rebuilding the list from the fresh book shows the server's page order.
            PagesObservable = new ObservableCollection<PhotoBookPageV2>(CurrentPhotoBook.Pages);
            SetCurrentState(TsViewState.Normal);
        }

        /// <summary>
        /// Refresh the 'content' if we have already been once.
        /// </summary>
        /// <returns></returns>
        public async override Task OnAppearingAsync()
        {
            // The first appearance relies on ApplyQueryAttributes. Later appearances, such as
            // returning from page editing, reload from the server.
            if (!FirstTimeAppearing)
                await RefreshAsync(TsViewState.Loading, true);
            await base.OnAppearingAsync();
        }

        #endregion

        #region productbuttons

        private async Task ShowMenuAsync()
        {
            string result = "";

            var title = AppResources.GarriTix;
            var preview = AppResources.Preview;
            var shareCovers = AppResources.Export_Covers;
            var sharePages = AppResources.Export_Pages;
            var deleteProduct = AppResources.Delete_Photo_Book;
            var duplicatePhotobook = AppResources.Duplicate_Photobook;
            var buttons = new List<string> { preview };
            // Duplicate is offered when a backend status exists that is not later than 4_0_12.
            // Otherwise it is offered only for books under 24 pages. For example, with a later
            // status, a 30-page book gets no Duplicate button.
            if (BramezoGlobals.BackendStatus != null && !BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12)
                buttons.Add(duplicatePhotobook);
            else if (CurrentPhotoBook.Pages.Count < 24)
                buttons.Add(duplicatePhotobook);

            // Preview is the default target; shareCovers and sharePages map to Covers and
            // Pages.
            var target = ExportPdfTarget.CoversAndPagesNoValidation;
            // The Export Covers and Export Pages buttons appear only when ShowDemoFeatures is
            // true.
            if (memberService.ShowDemoFeatures())
            {
                buttons.Add(shareCovers);
                buttons.Add(sharePages);
            }

            // Delete is passed as the destructive button, so it is offered on every call, and
            // Cancel matches none of the branches below.
            result = await DialogService.ShowActionSheetAsync(title, AppResources.Cancel, deleteProduct, buttons.ToArray());
            if (result.Equals(preview) || result.Equals(shareCovers) || result.Equals(sharePages))
            {
                // Preview maps to CoversAndPagesNoValidation, Export Covers maps to Covers, and
                // Export Pages maps to Pages.
                target = result.Equals(preview) ? ExportPdfTarget.CoversAndPagesNoValidation : (result.Equals(shareCovers) ? ExportPdfTarget.Covers : ExportPdfTarget.Pages);
                // Opens the progress view in preview-export mode with no follow-up navigation.
                await GoToAsync(nameof(MyProductsProgressView), new Dictionary<string, object>
                {
                    {
                        "PhotoBookV2", _currentPhotoBook
                    },
                    {
                        "ExportPdfTarget",target},
                    {
                        "MyProductProgressType",MyProductProgressType.ExportForPreview
                    },
                    {
                        "MyProductProgressNavNextType",MyProductProgressNavNextType.None
                    }
                });
            }
            else if (result.Equals(deleteProduct))
            {
                //navigate to delete product
                await GoToAsync(nameof(PhotoBookRemoveView), new Dictionary<string, object> { { "PhotoBookV2", _currentPhotoBook } });
            }
            else if (result.Equals(duplicatePhotobook))
            {
                //duplicate phtobook
                await DupliceraAsync();
            }
        }
        #endregion productbuttons

        /// <summary>
        /// Navs the back async.
        /// </summary>
        /// <returns>The back async.</returns>
        private async Task NavBackAsync()
        {
            // Runs for both the custom back command and hardware back, via NavBackCommand.
            await GoBack();
        }

        #region Reorder pages.
        /// <summary>
        /// These drag and drop commands carry the page as a typed parameter. A drop only acts on
        /// the page flagged here, which OnItemDragged flags.
        /// </summary>
        public ICommand ItemDragged => new Command<PhotoBookPageV2>(async e => { await OnItemDragged(e); });
        public ICommand ItemDropped => new Command<PhotoBookPageV2>(async e => { await OnItemDropped(e); });

        /// <summary>
        /// Called when [item dragged].
        /// </summary>
        /// <param name="item">The item.</param>
        public async Task OnItemDragged(PhotoBookPageV2 item)
        {
            // Pages numbered below 2 and the last page in the list cannot be moved, so they are
            // never flagged as dragged. Last() throws on an empty list.
            if (item.PageNumber < 2 || item.PageNumber == _pagesObservable.Last().PageNumber)
            {
                await DialogService.ShowAlertAsync(AppResources.You_Cant_Change_To_This_Position, AppResources.GarriTix, AppResources.Ok);
                return;

            }
            // Exactly one page ends up flagged, and flags left from earlier drags are cleared.
            foreach (var pageToReorder in PagesObservable)
                pageToReorder.IsBeingDragged = item == pageToReorder;
        }

        /// <summary>
        /// Called when [item dropped].
        /// </summary>
        /// <param name="item">The item.</param>
        public async Task OnItemDropped(PhotoBookPageV2 item)
        {
            // The check and set of IsLoading block a second drop while one is processed. Every
            // path below resets it.
            if (IsLoading)
                return;
            IsLoading = true;
            // The screen width is read up front and used as the rendering width for regenerated
            // page previews.
            double displayWidth = DeviceDisplay.MainDisplayInfo.Width;
            // Null when the drag was refused, because OnItemDragged then flagged nothing.
            PhotoBookPageV2 draggtedPage = _pagesObservable.FirstOrDefault(i => i.IsBeingDragged);
            PhotoBookPageV2 droppedPage = item;

            using (var dlg = DialogService.GetProgress(AppResources.Reorder_Photobook))
            {
                // A drop is refused on the same locked positions as a drag, and also onto the
                // dragged page itself. Flags are cleared so the next drag starts fresh.
                if (item.PageNumber < 2 || item.PageNumber == _pagesObservable.Last().PageNumber || item.PhotoBookPageId == draggtedPage?.PhotoBookPageId)
                {
                    IsLoading = false;
                    await DialogService.ShowAlertAsync(AppResources.You_Cant_Change_To_This_Position, AppResources.GarriTix, AppResources.Ok);
                    foreach (var resetPage in PagesObservable)
                    {
                        resetPage.IsBeingDragged = false;
                    }
                    return;

                }
                // A refused drag produces no dragged page, so the drop ends silently here.
                if (draggtedPage == null || droppedPage == null || draggtedPage == droppedPage)
                {
                    IsLoading = false;
                    return;
                }
                // The server is told which page moved and onto which page, by page ids.
                var response = await clubAppPhotoBook.ChangePageOrder(_currentPhotoBook.PhotoBookId, draggtedPage.PhotoBookPageId, item.PhotoBookPageId);
                // After a failure alert, execution still reaches the refresh below, which reloads
                // the unchanged order.
                if (!response.WasSuccessful)
                {
                    IsLoading = false;
                    await DialogService.ShowAlertAsync(
                        response.ErrorMessage, AppResources.GarriTix, AppResources.Ok);
                }
                else if (_currentPhotoBook.Pages.Any(x => x != null && x.PageTemplateType == PageTemplateType.StandardPhoto && x.ImageFormatType == ImageFormatType.FromLocalFile))
                {
                    var pbResponse = await clubAppPhotoBook.PhotoBookV2(_currentPhotoBook.PhotoBookId);
                    if (pbResponse != null && pbResponse.WasSuccessful && pbResponse.Model != null)
                    {
                        foreach (var page in pbResponse.Model.Pages)
                        {
                            if (page != null && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.FromLocalFile)
                            {
                                string previewImage = null;
                                // Each preview is rendered at device width with Standard print
                                // size for the book's product type.
                                previewImage = await pdfGeneratorService.GetPreviewByte64String(displayWidth, page, new BookTemplateTypeMetaData(CurrentPhotoBook.ProductType, PrintSize.Standard, false));
                                await clubAppPhotoBook.SavePhotoBookPage(page, null, previewImage);
                            }
                        }
                    }

                }

                // IsLoading is cleared before the reload, and the refresh then brings in the
                // server's new page order.
                IsLoading = false;
                await RefreshAsync(TsViewState.Loading, true);
            }
        }
        #endregion
    }
}
