/*
 * Drives the editor for one page of a printed product, such as a photo book page or a name tag. It
 * loads a clone of a page into PhotoBookPage, lets the user crop an image, change the template,
 * color theme, motif or theme, and paints the result on a SkiaSharp canvas through the PDF
 * generator service. ApplyQueryAttributes must run first: it receives the book and a page number,
 * sizes the canvas, builds the page range menu, hooks the paint handler and starts the redraw
 * timer. Saving sets redrawForSaveDone to false and waits for the paint handler to encode a
 * preview, then uploads the page and puts the returned page into the book. Crop results arrive
 * through the messenger, and CleanUp detaches the paint handler, messenger and timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Theming;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using SKRect = SkiaSharp.SKRect;
using TmTranslations = EvriLia.Shared.Resources.Translations.TmResources;

namespace GarriTix.ViewModels.PhotoBook
{
    public class MyProductsPageEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Base64 text of the resized canvas snapshot. Only the paint handler fills it, and only
        /// while a save waits on redrawForSaveDone. SavePageAsync sends it with the page, and it is
        /// cleared again on reset and after a successful save.
        /// </summary>
        private string preview = string.Empty;
        private readonly IClubAppPhotoBooks _clubAppPhotoBook;
        private readonly IPdfGeneratorService pdfGeneratorService;
        private readonly IMediaHelperService mediaHelperService;
        /// <summary>
        /// Bytes of a cropped image that has not been saved yet. While set, CurrentImage decodes
        /// from it instead of the cached file, SavePageAsync sends it as base64 media, and
        /// TitleUploadEditImage switches to the edit caption.
        /// </summary>
        private byte[]? imageByteArray;
        /// <summary>
        /// Picked file from the last crop result. It is handed back to
        /// pdfGeneratorService.PickOrShootPhoto and cleared whenever page state is reset.
        /// </summary>
        private FileResult? FileResult;
        /// <summary>
        /// Handshake flag between SavePageAsync and the paint handler. False means a save is
        /// waiting for one paint pass to produce the preview, and every path that ends that wait
        /// sets it back to true.
        /// </summary>
        private bool redrawForSaveDone = true;
        /// <summary>
        /// Set by ValidateInput on each edit. The timer repaints only once more than two seconds
        /// have passed since this moment.
        /// </summary>
        private DateTime? _lastEditTime;
        /// <summary>
        /// The instance created here is replaced in ApplyQueryAttributes by a 2000 ms auto-reset
        /// timer, and CleanUp detaches the handler from whichever instance the field holds at that
        /// point.
        /// </summary>
        System.Timers.Timer redrawTextPreviewTimer = new System.Timers.Timer();
        /// <summary>
        /// Set by the view. The SelectedPageRangeItem setter uses it only to scroll, and does
        /// nothing when it is null.
        /// </summary>
        public CollectionView RangeMenu;
        /// <summary>
        /// Set by the view. Every repaint request checks it for null, and ApplyQueryAttributes
        /// attaches the paint handler only if it is already set when that method runs.
        /// </summary>
        public SKCanvasView SkiaCanvasView;

        #region [Properties]
        private PhotoBookV2 photoBook = new PhotoBookV2();
        public PhotoBookV2 PhotoBook
        {
            get => photoBook;
            set => SetProperty(ref photoBook, value);
        }

        private int _selectedStage;
        /// <summary>
        /// Working copy of the selected page. ShowPageAsync, discards and template changes fill it
        /// with a clone, so edits do not reach PhotoBook.Pages until a save swaps in the server's
        /// model.
        /// </summary>
        private PhotoBookPageV2 _photoBookPage = new PhotoBookPageV2();
        public PhotoBookPageV2 PhotoBookPage { get => _photoBookPage;
            set
            {
                SetProperty(ref _photoBookPage, value);
                // CanvasMargin is computed from PhotoBook.ProductType, so it is refreshed whenever
                // a page is assigned.
                OnPropertyChanged(nameof(CanvasMargin));
            }
        }

        private StageRangeItem _selectedPageRangeItem = new StageRangeItem();
        public StageRangeItem SelectedPageRangeItem
        {
            get => _selectedPageRangeItem;
            set
            {
                // The outgoing item is recolored without the highlight flag before the field
                // changes, so only the new item keeps the highlight.
                SelectedPageRangeItem.SetStageMenuColor(_pageRange.CurrentStage);
                SetProperty(ref _selectedPageRangeItem, value);
                SelectedPageRangeItem.SetStageMenuColor(_pageRange.CurrentStage, true);
                // Centers the newly selected page in the range menu. This does nothing when the
                // view has not set RangeMenu.
                RangeMenu?.ScrollTo(_selectedPageRangeItem, position: ScrollToPosition.Center);
            }
        }
        /// <summary>
        /// Motif list for name tags. The first get fills it with 52 items numbered 1 to 52, each
        /// holding an embedded image resource name. That name is copied into ExtraField1 and later
        /// matched by exact text in ShowPageAsync, so renaming a resource stops stored pages from
        /// finding their motif.
        /// </summary>
        private ObservableCollection<StageRangeItem> emojis = new ObservableCollection<StageRangeItem>();
        public ObservableCollection<StageRangeItem> Emojis
        {
            get
            {
                if (emojis.Count > 0)
                    return emojis;
                emojis.Add(new StageRangeItem() { StageNumber = 1, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.ant.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 2, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.butterfly.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 3, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.crab.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 4, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.dinosaur.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 5, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.dragon.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 6, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.hare.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 7, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.hedgehog.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 8, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.horse.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 9, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.jellyfish.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 10, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.jellyfish-2.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 11, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.ladybug.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 12, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.octopus.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 13, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.owl.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 14, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.rhinoceros.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 15, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.shark.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 16, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.snail.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 17, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.songbird.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 18, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.squirrel.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 19, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.starfish.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 20, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.turtle.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 21, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.whale.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 22, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Fantasy.ghost.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 23, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Fantasy.mermaid.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 24, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Fantasy.robot.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 25, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Fantasy.unicorn.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 26, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Sports.football.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 27, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Sports.ice-skater.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 28, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Sports.skateboard.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 29, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.balloon.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 30, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.blueberry.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 31, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.dark-poop.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 32, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.flower.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 33, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.four-leaf-clover.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 34, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.four-leaf-clover-1.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 35, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.grapes.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 36, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.green-heart.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 37, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.icecream.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 38, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.light-poop.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 39, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.moon.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 40, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.princess.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 41, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.rainbow.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 42, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.red-heart.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 43, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.star.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 44, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.strawberry.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 45, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.sun.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 46, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.sun-mountain.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 47, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.sunflower.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 48, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Symbols.tree.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 49, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Vehicle.fire-truck.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 50, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Vehicle.police-car.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 51, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Vehicle.sailboat.png" });
                emojis.Add(new StageRangeItem() { StageNumber = 52, ImageSource = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Vehicle.spaceship.png" });

                return emojis;
            }
            // Assigning a list replaces the lazy fill. Assigning an empty list makes the next get
            // fill it again.
            set => SetProperty(ref emojis, value);
        }

        /// <summary>
        /// Theme list for name tags, filled with 13 items on the first get. StringValue is a hex
        /// color or a pipe-separated pair. It is copied into ExtraField2 and matched by exact text
        /// in ShowPageAsync.
        /// </summary>
        private ObservableCollection<StageRangeItem> themes = new ObservableCollection<StageRangeItem>();
        public ObservableCollection<StageRangeItem> Themes
        {
            get
            {
                if (themes.Count > 0)
                    return themes;
                themes.Add(new StageRangeItem() { StageNumber = 1, StringValue = "#B3DBF1|#A7CF93" });
                themes.Add(new StageRangeItem() { StageNumber = 2, StringValue = "#DDF1FD|#B3DBF1" });
                themes.Add(new StageRangeItem() { StageNumber = 3, StringValue = "#BBD49F|#B3DBF1" });
                themes.Add(new StageRangeItem() { StageNumber = 4, StringValue = "#BBD49F|#8ABB91" });
                themes.Add(new StageRangeItem() { StageNumber = 5, StringValue = "#DDF1FD|#EBDAC0" });
                themes.Add(new StageRangeItem() { StageNumber = 6, StringValue = "#E5BDDA" });
                themes.Add(new StageRangeItem() { StageNumber = 7, StringValue = "#CFE7F6" });
                themes.Add(new StageRangeItem() { StageNumber = 8, StringValue = "#B6A1CE" });
                themes.Add(new StageRangeItem() { StageNumber = 9, StringValue = "#C9D6A6" });
                themes.Add(new StageRangeItem() { StageNumber = 10, StringValue = "#8F7AA0" });
                themes.Add(new StageRangeItem() { StageNumber = 11, StringValue = "#779594" });
                themes.Add(new StageRangeItem() { StageNumber = 12, StringValue = "#D3CEDB" });
                themes.Add(new StageRangeItem() { StageNumber = 13, StringValue = "#EBE9DD" });

                return themes;
            }
            set => SetProperty(ref themes, value);
        }

        private StageRangeItem _selectedEmoji = new StageRangeItem();
        public StageRangeItem SelectedEmoji
        {
            get => _selectedEmoji;
            set
            {
                // An item numbered -1 is ignored entirely, so the current selection, its highlight
                // and ExtraField1 stay as they were.
                if (value.StageNumber == -1)
                    return;

                // The old selection is recolored before SetProperty swaps the field. After the
                // swap, SelectedEmoji already refers to the new item.
                SelectedEmoji.SetStageMenuColor(_selectedEmoji.StageNumber);
                SetProperty(ref _selectedEmoji, value);
                SelectedEmoji.SetStageMenuColor(value.StageNumber, true);
                // The motif is stored on the working page as its resource name. Whatever the
                // canvas draws for it comes from that string.
                PhotoBookPage.ExtraField1 = _selectedEmoji.ImageSource;
                // Looks only at direct children of templateBaseGrid for a CollectionView with
                // AutomationId "Emojies". If none is found, no scrolling happens.
                var emojisScroll = templateBaseGrid.Children.FirstOrDefault(x => x.AutomationId == "Emojies") as CollectionView;
                emojisScroll?.ScrollTo(_selectedEmoji, position: ScrollToPosition.Center);
            }
        }

        private StageRangeItem _selectedTheme = new StageRangeItem();
        public StageRangeItem SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                // Same -1 guard as SelectedEmoji: such items leave the theme and ExtraField2
                // unchanged.
                if (value.StageNumber == -1)
                    return;

                SelectedTheme.SetStageMenuColor(_selectedTheme.StageNumber);
                SetProperty(ref _selectedTheme, value);
                SelectedTheme.SetStageMenuColor(value.StageNumber, true);
                // The theme's color string becomes ExtraField2 on the working page.
                // ColorThemeChangeAsync writes the same field from a command parameter.
                PhotoBookPage.ExtraField2 = _selectedTheme.StringValue;
                // Looks for the CollectionView with AutomationId "Themes" among the grid's direct
                // children. If there is none, it does not scroll.
                var themesScroll = templateBaseGrid.Children.FirstOrDefault(x => x.AutomationId == "Themes") as CollectionView;
                themesScroll?.ScrollTo(_selectedTheme, position: ScrollToPosition.Center);
            }
        }

        /// <summary>
        /// Ordered list of the non-empty pages, built in ApplyQueryAttributes. The swipe commands
        /// step through it, so empty pages are skipped.
        /// </summary>
        private StagesRange _pageRange = new StagesRange();
        public StagesRange PageRange
        {
            get => _pageRange;
            private set => SetProperty(ref _pageRange, value);
        }

        public int SelectedStage
        {
            get => _selectedStage;
            set => SetProperty(ref _selectedStage, value);
        }

        /// <summary>
        /// Decoded bitmap of an unsaved crop. It is handed to GeneratePage so the canvas shows the
        /// new image before it is uploaded.
        /// </summary>
        private SKBitmap _imageNotSaved;
        private SKBitmap ImageNotSaved
        {
            get => _imageNotSaved;
            set
            {
                // The side effects run only when the reference actually changes, so setting null
                // twice marks nothing the second time.
                if(SetProperty(ref _imageNotSaved, value))
                {
                    // Both setting and clearing the bitmap mark the current page as changed.
                    // ResetPageRelatedPropertys clears it before a new page is assigned, so these
                    // flags land on the outgoing page object.
                    PhotoBookPage.IsChanged = true;
                    PhotoBookPage.RefreshCanvas = true;
                    if (value == null)
                        PhotoBookPage.HasImageNotSaved = false;
                    else
                        PhotoBookPage.HasImageNotSaved = true;
                    // Only raises the pending refresh level and never lowers it. A queued All
                    // survives, while None or any level below Image becomes Image.
                    if(PhotoBookPage.RefreshType < RefreshCanvasContentType.Image)
                        PhotoBookPage.RefreshType = RefreshCanvasContentType.Image;
                }
            }
        }


        /// <summary>
        /// Container the emoji and theme setters search by AutomationId to find their
        /// CollectionViews.
        /// </summary>
        private Grid templateBaseGrid = new Grid();
        public Grid TemplateBaseGrid
        {
            get => templateBaseGrid; 
            set => SetProperty(ref templateBaseGrid, value);
        }

        private bool showRangeMenu;
        public bool ShowRangeMenu
        {
            get => showRangeMenu;
            set => SetProperty(ref showRangeMenu, value);
        }

        /// <summary>
        /// Non-photobook products get a 16-unit inset on the left, top and right. This matches the
        /// 32 subtracted from the canvas width in ApplyQueryAttributes.
        /// </summary>
        public Thickness CanvasMargin
        {
            get
            {
                if(PhotoBook.ProductType != ProductType.Photobook)
                    return new Thickness(16,16,16,0);
                return new Thickness(0, 0, 0, 0);
            }
        }

        private double rangeMenuHeight;
        public double RangeMenuHeight
        {
            get => rangeMenuHeight;
            set => SetProperty(ref rangeMenuHeight, value);
        }

        private double canvasHeight;
        public double CanvasHeight
        {
            get => canvasHeight;
            set => SetProperty(ref canvasHeight, value);
        }

        private double canvasWidth;
        public double CanvasWidth
        {
            get => canvasWidth;
            set => SetProperty(ref canvasWidth, value);
        }

        /// <summary>
        /// True while the working page has no Image.
        /// </summary>
        public bool ShowCameraIcon
        {
            get
            {
                if (PhotoBookPage.Image == null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// This getter and the three below turn the selected ColorThemeType into a highlighted
        /// frame. Only the matching option gets the primary color, and the rest get gray.
        /// ColorThemeChangeAsync raises change notifications for all four.
        /// </summary>
        public Color FramePurpleColor
        {
            get
            {
                if (PhotoBookPage.ColorThemeType == ColorThemeType.Purple)
                    return AppColors.Primary500Color;
                return AppColors.Gray400Color;
            }
        }
        public Color FrameWhiteColor
        {
            get
            {
                if (PhotoBookPage.ColorThemeType == ColorThemeType.White)
                    return AppColors.Primary500Color;
                return AppColors.Gray400Color;
            }
        }
        public Color FrameBlackColor
        {
            get
            {
                if (PhotoBookPage.ColorThemeType == ColorThemeType.Black)
                    return AppColors.Primary500Color;
                return AppColors.Gray400Color;
            }
        }
        public Color FrameBeigeColor
        {
            get
            {
                if (PhotoBookPage.ColorThemeType == ColorThemeType.Bege)
                    return AppColors.Primary500Color;
                return AppColors.Gray400Color;
            }
        }

        public string TitleUploadEditImage
        {
            get
            {
                // Shows the choose caption only when the page has no cached image name and no
                // unsaved bytes exist.
                if (string.IsNullOrEmpty(PhotoBookPage.ImageCacheName) && imageByteArray == null)
                    return AppResources.Choose_Picture;
                return AppResources.Edit_Picture;
            }
        }

        #endregion [Properties]

        #region [Constructor, Init and Destroy]
        public MyProductsPageEditViewModel(
            IClubAppPhotoBooks clubAppPhotoBook,
            IPdfGeneratorService pdfGeneratorService, 
            IMediaHelperService mediaHelperService,
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService, 
            IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            // Stays true until ApplyQueryAttributes finishes, so every command that checks
            // IsLoading does nothing before the page is set up.
            IsLoading = true;
            _clubAppPhotoBook = clubAppPhotoBook;
            this.pdfGeneratorService = pdfGeneratorService;
            this.mediaHelperService = mediaHelperService;
            ShowNavbarBackButton = true;
            imageByteArray = null;
            // Crop results sent with the PhotoBookPictureMessage token are routed to UpdateBitMap.
            // The registration lasts until CleanUp unregisters the same token.
            WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.PhotoBookPictureMessage.ToString(), (_, m) =>
            {
                UpdateBitMap(m.Value);
            });
        }


        /// <summary>
        /// Blocks back navigation only when the page has changes that are not valid. Valid changes
        /// and unchanged pages may leave.
        /// </summary>
        public override bool NavBackIsAllowed()
        {
            var _page = PhotoBookPage;
            if (_page != null && _page.IsChanged && !_page.IsValid)
                return false;
            return true;
        }

        public override async Task GoBack()
        {
            // SaveChangesAsk returns true when the user must stay, either because invalid changes
            // were kept or because the save did not go through. Only false lets navigation
            // continue.
            var save = await SaveChangesAsk();
            if (save)
                return;
            await base.GoBack();
        }


        /// <summary>
        /// Records the time of the latest edit and always returns true. The redraw timer uses this
        /// time to wait for a two-second pause in typing.
        /// </summary>
        public override bool ValidateInput()
        {
            _lastEditTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and ApplyQueryAttributes. If it is
        /// skipped, the messenger registration and timer handler stay attached to this instance.
        /// </summary>
        public override void CleanUp()
        {
            if (SkiaCanvasView != null)
                SkiaCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.PhotoBookPictureMessage.ToString());
            redrawTextPreviewTimer.Elapsed -= OnRedrawTextPreviewTimerEvent; 
            base.CleanUp();
        }

        /// <summary>
        /// Expects the keys PhotoBookV2 and PageNumber. An empty query does nothing, and IsLoading
        /// stays true. Because this is async void, the caller regains control at the first await,
        /// before the selection, paint handler and timer are set.
        /// </summary>
        public async override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                PhotoBook = (PhotoBookV2)query[nameof(PhotoBookV2)];
                // A one-page product hides the page range menu and gives it zero height.
                if(PhotoBook.Pages.Count == 1)
                {
                    ShowRangeMenu = false;
                    RangeMenuHeight = 0;
                }
                else
                {
                    ShowRangeMenu = true;
                    RangeMenuHeight = 40;
                }

                var displayInfox = DeviceDisplay.MainDisplayInfo;
                // Converts pixels to device-independent units. For example, a 1080-pixel display
                // at density 3 gives 360, so a photo book canvas is 360 by 360. Any other product
                // is 328 wide and 328 / 2.31, about 142, high.
                var widthx = displayInfox.Width / displayInfox.Density;
                var heightx = displayInfox.Height / displayInfox.Density;
                if (PhotoBook.ProductType == ProductType.Photobook)
                {
                    CanvasWidth = widthx;
                    CanvasHeight = widthx;
                }
                else
                {
                    CanvasWidth = widthx - 32;
                    CanvasHeight = CanvasWidth / 2.31f;
                }

                var pageRange = new StagesRange();
                var pageNr = Convert.ToInt32(query[nameof(PhotoBookPageV2.PageNumber)]);
                // Pages are added in page-number order, and EmptyPage entries are left out. The
                // range numbers can therefore have gaps, such as 1, 2, 4.
                foreach (var page in PhotoBook.Pages.OrderBy(x => x.PageNumber))
                {
                    if (page.PageTemplateType != PageTemplateType.EmptyPage)
                        pageRange.StageRanges.Add(new StageRangeItem { StageNumber = page.PageNumber });
                }
                PageRange = pageRange;
                await Task.Delay(200);
                // The requested page number must be present among the non-empty pages, otherwise
                // First throws. This only selects the menu item, and the page itself is loaded by
                // ShowPageAsync.
                SelectedPageRangeItem = PageRange.StageRanges.First(x => x.StageNumber == pageNr);

                // The paint handler is attached only here, so a canvas view set later never paints
                // through this view model.
                if (SkiaCanvasView != null)
                    SkiaCanvasView.PaintSurface += OnCanvasViewPaintSurface;
                // Ticks every two seconds. The handler turns the timer off before a repaint, and
                // the paint handler turns it back on at its end.
                redrawTextPreviewTimer = new System.Timers.Timer(2000);
                redrawTextPreviewTimer.Elapsed += OnRedrawTextPreviewTimerEvent;
                redrawTextPreviewTimer.AutoReset = true;
                redrawTextPreviewTimer.Enabled = true;
                IsLoading = false;
                base.ApplyQueryAttributes(query);
            }
        }
        #endregion [Constructor, Init and Destroy]

        #region [Commands]

        /// <summary>
        /// Each command property builds a new Command on every read, so bindings get whichever
        /// instance they read first.
        /// </summary>
        public ICommand AddPictureCommand => new Command(async () => { await PickOrShootPhoto(); });

        public ICommand SaveCommand => new Command(async () => { await SavePageAsync(); });

        public ICommand SaveAskCommand => new Command(async () => { await SaveChangesAsk(); });

        /// <summary>
        /// The command parameter must be an ImageFormatType, because ImageFormatAsync casts it
        /// directly.
        /// </summary>
        public ICommand ImageFormatCommand => new Command(e =>
        {
            ImageFormatAsync(e);
        });

        public ICommand ColorThemeChangeCommand => new Command(async e =>
        {
            await ColorThemeChangeAsync(e);
        });
        /// <summary>
        /// Shares ColorThemeChangeAsync with the color command. Its parameter is therefore read as
        /// a theme string on name tags and as a ColorThemeType on other pages.
        /// </summary>
        public ICommand FontThemeChangeCommand => new Command(async e =>
        {
            await ColorThemeChangeAsync(e);
        });

        public ICommand ChangeTemplateCommand => new Command(async () => { await ChangeTemplateAsync(); });

        public ICommand PageChangeCommand => new Command(async () => { await ShowPageAsync(); });

        public override ICommand ValidateInputCommand => new Command(() => { ValidateInput();});


        public ICommand SwipeBackInputCommand => new Command(SwipeBackAsync);

        /// <summary>
        /// Moves to the previous non-empty page after the unsaved-change prompt. Name tags have no
        /// paging. For example, with pages 1, 2 and 4 and page 4 selected, 3 is at least the
        /// minimum of 1, and the last range item below 4 is page 2.
        /// </summary>
        private async void SwipeBackAsync()
        {
            if (PhotoBook.ProductType == ProductType.NameTag)
                return;

            if (SelectedPageRangeItem.StageNumber == -1 || PhotoBook == null)
                return;
            // When the prompt says to stay, for example because invalid changes were kept or the
            // save failed, the selection does not move.
            var save = await SaveChangesAsk();
            if (save)
                return;

            if(SelectedPageRangeItem.StageNumber - 1 >= PhotoBook.Pages.Min(x => x.PageNumber))
            {
                var previousItem = PageRange.StageRanges.LastOrDefault(x => x.StageNumber < SelectedPageRangeItem.StageNumber);
                if (previousItem != null)
                    SelectedPageRangeItem = previousItem;
            }
        }

        public ICommand SwipeForwardInputCommand => new Command(SwipeForwardAsync);

        /// <summary>
        /// Mirror of SwipeBackAsync. For example, with pages 1, 2 and 4 and page 2 selected, 3 is
        /// at most the maximum of 4, and the first range item above 2 is page 4.
        /// </summary>
        private async void SwipeForwardAsync()
        {
            if (PhotoBook.ProductType == ProductType.NameTag)
                return;

            if (SelectedPageRangeItem.StageNumber == -1 || PhotoBook == null)
                return;
            var save = await SaveChangesAsk();
            if (save)
                return;

            if(SelectedPageRangeItem.StageNumber + 1 <= PhotoBook.Pages.Max(x => x.PageNumber))
            {
                var nextItem = PageRange.StageRanges.FirstOrDefault(x => x.StageNumber > SelectedPageRangeItem.StageNumber);
                if (nextItem != null)
                    SelectedPageRangeItem = nextItem;
            }
        }

        public ICommand RefreshCanvasCommand => new Command(async() => { await RefreshCanvasAsync(); });

        /// <summary>
        /// Forces one repaint behind a progress dialog. The IsLoading guard drops calls made while
        /// another operation runs, and clearing RefreshCanvas stops the timer from adding a second
        /// repaint.
        /// </summary>
        private async Task RefreshCanvasAsync()
        {
            if (IsLoading)
                return;
            IsLoading = true;
            PhotoBookPage.RefreshCanvas = false;
            // The using declaration disposes the progress dialog when the method returns. The
            // braces that follow do not limit its scope.
            using var dlg = DialogService.GetProgress(AppResources.Please_Wait) as ProgressDialog;
            {
                await Task.Delay(200);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (SkiaCanvasView != null)
                    {
                        LogService.ConsoleWriteLineDebug("InvalidateSurface 1");
                        SkiaCanvasView.InvalidateSurface();
                    }
                });
                IsLoading = false;
            }
        }


        #endregion [Commands]


        #region [Methods]

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer, so the repaint is marshalled to
        /// the main thread. It repaints only when a page is loaded, a refresh is pending and an
        /// edit time exists. For example, with an edit at 0 s, a tick at 1.5 s waits and a tick at
        /// 3.5 s repaints.
        /// </summary>
        private void OnRedrawTextPreviewTimerEvent(Object source, ElapsedEventArgs e)
        {
            if (PhotoBookPage.PhotoBookPageId != 0 && PhotoBookPage.RefreshCanvas && _lastEditTime != null)
            {
                if (DateTime.Now.Subtract(_lastEditTime.Value).TotalSeconds > 2)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The timer is switched off before invalidating so no further tick queues
                        // a repaint. The paint handler switches it back on when it finishes.
                        redrawTextPreviewTimer.Enabled = false;
                        if (SkiaCanvasView != null)
                        {
                            LogService.ConsoleWriteLineDebug("InvalidateSurface 7");
                            SkiaCanvasView.InvalidateSurface();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Clears every bit of unsaved image state for the page being left and ends any save
        /// handshake. Setting ImageNotSaved to null goes through its setter, so it must run before
        /// PhotoBookPage is replaced.
        /// </summary>
        private void ResetPageRelatedPropertys()
        {
            imageByteArray = null;
            ImageNotSaved = null;
            FileResult = null;
            preview = string.Empty;
            redrawForSaveDone = true;
        }

        /// <summary>
        /// Returns true when the caller must stay on the page, and false when it may move on.
        /// Moving on covers a discard, a successful save, an unchanged page and an unloaded page
        /// with id 0. Invalid changes are checked first, so the save prompt only appears for valid
        /// changes.
        /// </summary>
        private async Task<bool> SaveChangesAsk()
        {
            var noQuestions = false;
            PhotoBookPageV2 _page;

            if (PhotoBookPage.PhotoBookPageId != 0)
            {
                _page = PhotoBookPage;
                if (_page != null && _page.IsChanged && !_page.IsValid)
                {
                    // For invalid changes, Yes discards them by recloning the stored page and lets
                    // the caller continue. No keeps them and returns true.
                    var reset = await DialogService.ConfirmAsync(AppResources.The_Changes_You_Made_Are_Not_Correct_And_More,
                                AppResources.GarriTix, AppResources.Yes, TmTranslations.No);
                    if (reset)
                    {
                        ResetPageRelatedPropertys();

                        // Reloads the unchanged page from the book by the selected page number,
                        // dropping every edit made to the clone.
                        PhotoBookPage = PhotoBook.Pages.First(x => x.PageNumber == SelectedPageRangeItem.StageNumber).Clone();
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (SkiaCanvasView != null)
                            {
                                LogService.ConsoleWriteLineDebug("InvalidateSurface 8");
                                SkiaCanvasView.InvalidateSurface();
                            }
                        });
                        return false;
                    }
                    return true;
                }
            }

            if (PhotoBookPage.PhotoBookPageId != 0)
            {
                _page = PhotoBookPage;
                if (_page != null && _page.IsChanged && _page.IsValid)
                {
                    // For valid changes, Yes saves and then falls through to return false after
                    // success. No discards them the same way the invalid branch does.
                    var save = await DialogService.ConfirmAsync(AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save,
                                AppResources.Do_You_Want_To_Save, AppResources.Yes, TmTranslations.No);
                    if (save)
                    {
                        // SavePageAsync returns false both when it is busy and when the image is
                        // too small. Either way the caller has to stay on the page.
                        if (!await SavePageAsync())
                            return true;
                    }
                    else
                    {
                        ResetPageRelatedPropertys();
                        PhotoBookPage = PhotoBook.Pages.First(x => x.PageNumber == SelectedPageRangeItem.StageNumber).Clone();
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (SkiaCanvasView != null)
                            {
                                LogService.ConsoleWriteLineDebug("InvalidateSurface 9");
                                SkiaCanvasView.InvalidateSurface();
                            }
                        });
                        return false;
                    }
                }
            }
            // Never set to true, so this path means nothing is blocking the caller.
            return noQuestions;
        }

        /// <summary>
        /// Loads the selected range item's page into the editor as a fresh clone. For name tags it
        /// restores the motif and theme selections, then asks the view to scroll to the top.
        /// Nothing is loaded while the selection is numbered -1.
        /// </summary>
        private async Task ShowPageAsync()
        {
            using var dlg = DialogService.GetProgress(AppResources.Please_Wait) as ProgressDialog;
            {
                await Task.Delay(100);

                IsLoading = true;

                if (SelectedPageRangeItem.StageNumber != -1 && PhotoBook != null)
                {
                    ResetPageRelatedPropertys();
                    PhotoBookPage = PhotoBook.Pages.First(x => x.PageNumber == SelectedPageRangeItem.StageNumber).Clone();
                    await Task.Delay(300);
                    // Marks the new page as needing a redraw, so the timer can also repaint it
                    // after the next edit pause.
                    PhotoBookPage.RefreshCanvas = true;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (PhotoBookPage.PageTemplateType == PageTemplateType.NameTag30X13)
                        {
                            // Matches stored ExtraField1 and ExtraField2 against the lists by
                            // exact text. A name tag whose values are in neither list makes First
                            // throw inside the main-thread callback.
                            SelectedEmoji = Emojis.First(x => x.ImageSource == PhotoBookPage.ExtraField1);
                            SelectedTheme = Themes.First(x => x.StringValue == PhotoBookPage.ExtraField2);
                        }
                    });

                    MainThread.BeginInvokeOnMainThread(() => {
                        if (SkiaCanvasView != null)
                        {
                            LogService.ConsoleWriteLineDebug("InvalidateSurface 10");
                            SkiaCanvasView.InvalidateSurface();
                        }
                    });

                    // Sent with the edit view's name so that view's listener scrolls to the top
                    // with animation.
                    WeakReferenceMessenger.Default.Send(
                                        new TmScrollMessage(
                                            new ScrollInstruction
                                            {
                                                ViewName = nameof(MyProductsPageEditView),
                                                ScrollTop = true,
                                                ScrollAnimate = true
                                            }));
                
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Re-entrancy guard for the paint handler. A paint event that arrives while GeneratePage
        /// is still awaited is dropped rather than queued.
        /// </summary>
        private bool isRendering = false;
        /// <summary>
        /// Draws the working page onto the canvas and records whether the render succeeded. When a
        /// save is waiting, it also encodes the drawn surface into the preview. It always ends by
        /// clearing the refresh flags and re-enabling the timer.
        /// </summary>
        private async void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            if (isRendering)
                return;
            isRendering = true;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // No page is loaded yet, so nothing is drawn. Setting redrawForSaveDone still releases
            // a save loop that is waiting.
            if (PhotoBookPage.PhotoBookPageId == 0)
            {
                redrawForSaveDone = true;
                isRendering = false;
                return;
            }

            // Uses the unsaved bitmap when there is one. The metadata passes true as its third
            // argument, while the size check in SavePageAsync builds it without that argument.
            Tuple<bool, string> result = await pdfGeneratorService.GeneratePage(
                                                                                PhotoBookPage,
                                                                                canvas,
                                                                                ImageNotSaved,
                                                                                new BookTemplateTypeMetaData(PhotoBook.ProductType, PrintSize.Standard, true)
                                                                                );
            
            if (!result.Item1)
            {
                // Failures are told apart by message text. A sub-surface selection problem
                // explains itself in an alert and reopens the picker, and any other failure only
                // shows a toast.
                if (result.Item2.Contains(AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More))
                {
                    await DialogService.ShowAlertAsync(AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More,
                                                       AppResources.The_Image_Needs_To_Be_Adjusted,
                                                       AppResources.Edit_Picture);
                    await PickOrShootPhoto();
                }
                else
                    DialogService.ShowToast(result.Item2);
                // Records the render outcome on the page for other code that reads
                // CanvasRenderIsValid.
                PhotoBookPage.CanvasRenderIsValid = false;
            }
            else
                PhotoBookPage.CanvasRenderIsValid = true;

            // Only the save path clears redrawForSaveDone, so normal repaints skip the snapshot
            // work.
            if (!redrawForSaveDone && PhotoBook != null)
            {
                var lff = new LocalFilesHelper();
                SKData snapData = surface.Snapshot().Encode();
                // Name tags are encoded as PNG and every other template as JPEG.
                var fomatType = PhotoBookPage.PageTemplateType == PageTemplateType.NameTag30X13 ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
                // The encoded snapshot is resized with 600 as the size argument. If Resize returns
                // null, preview stays empty, and the save still continues once the flag is reset.
                var stream = TmSkiaSharpHelper.Resize(snapData.AsStream(), SKSamplingOptions.Default,600f, true, fomatType);
                if (stream != null)
                    preview = Convert.ToBase64String(lff.ReadFully(stream));
                redrawForSaveDone = true;
            }
            PhotoBookPage.RefreshCanvas = false;
            PhotoBookPage.RefreshType = RefreshCanvasContentType.None;
            redrawTextPreviewTimer.Enabled = true;
            isRendering = false;
        }


        /// <summary>
        /// Returns a newly decoded bitmap on each call. Unsaved bytes take priority over the cached
        /// file in the private media folder, and the method returns null when neither exists.
        /// </summary>
        private SKBitmap? CurrentImage()
        {

            if (imageByteArray != null)
                return SKBitmap.Decode(imageByteArray);
            else if (!string.IsNullOrEmpty(PhotoBookPage.ImageCacheName))
                return SKBitmap.Decode(Path.Combine(BramezoGlobals.PrivMediaFolder(), PhotoBookPage.ImageCacheName));
            else
                return null;
        }

        /// <summary>
        /// Applies a color or theme change and repaints. It is ignored while another operation
        /// holds IsLoading, and clearing RefreshCanvas keeps the timer from queueing a second
        /// repaint.
        /// </summary>
        private async Task ColorThemeChangeAsync(object e)
        {
            if (IsLoading)
                return;
            IsLoading = true;
            PhotoBookPage.RefreshCanvas = false;

            using var dlg = DialogService.GetProgress(AppResources.Please_Wait) as ProgressDialog;
            {
                await Task.Delay(200);
                if (_photoBookPage.PageTemplateType == PageTemplateType.NameTag30X13)
                {
                    // On name tags the parameter must be the theme's color string. It is written
                    // straight into ExtraField2, and SelectedTheme is not updated.
                    var theme = (string)e;
                    PhotoBookPage.ExtraField2 = theme;
                }
                else
                {
                    // On every other template the parameter must be a ColorThemeType, otherwise
                    // this cast throws. The four frame-color notifications below update the
                    // highlighted option.
                    var colorTheme = (ColorThemeType)e;
                    PhotoBookPage.ColorThemeType = colorTheme;
                    OnPropertyChanged(nameof(FramePurpleColor));
                    OnPropertyChanged(nameof(FrameWhiteColor));
                    OnPropertyChanged(nameof(FrameBlackColor));
                    OnPropertyChanged(nameof(FrameBeigeColor));
                }
               
                MainThread.BeginInvokeOnMainThread(() => {
                    if (SkiaCanvasView != null)
                    {
                        LogService.ConsoleWriteLineDebug("InvalidateSurface 1");
                        SkiaCanvasView.InvalidateSurface();
                    }
                });
                IsLoading = false;
            }
        }
        /// <summary>
        /// Runs synchronously despite its name. It sets the image format and resets the crop to the
        /// rectangle CroppingRectangle derives from the full image bounds and the aspect rate of
        /// the product's print data. While IsLoading is true it changes nothing at all.
        /// </summary>
        private void ImageFormatAsync(object e, bool refreshPreview = true)
        {
            if (IsLoading)
                return;
            IsLoading = true;
             var imageFormatType = (ImageFormatType)e;
            PhotoBookPage.ImageFormatType = imageFormatType;

            // Without a current image only the format changes, and the crop fields keep their old
            // values.
            var image = CurrentImage();
            if (image != null)
            {
                var info = PdfGeneratorService.GetPrintProductImageData(PhotoBookPage.ImageFormatType, 
                    PhotoBookPage.PageTemplateType, 
                    new BookTemplateTypeMetaData(PhotoBook.ProductType, PrintSize.Standard, true));

                var cropRect = new SKRect(0, 0, image.Width, image.Height);
                var croppingRect = new CroppingRectangle(cropRect, aspectRatio: info.AspectRate);
                PhotoBookPage.CropLeft = croppingRect.Rect.Left;
                PhotoBookPage.CropRight = croppingRect.Rect.Right;
                PhotoBookPage.CropTop = croppingRect.Rect.Top;
                PhotoBookPage.CropBottom = croppingRect.Rect.Bottom;

                // The base image size is stored as the crop rectangle's size, so both match after
                // a format change.
                PhotoBookPage.BaseImageWidth = croppingRect.Rect.Width;
                PhotoBookPage.BaseImageHeight = croppingRect.Rect.Height;
            }

            // ChangeTemplate passes false here because it repaints by itself after swapping the
            // page.
            if (refreshPreview)
            {
                MainThread.BeginInvokeOnMainThread(() => {
                    if (SkiaCanvasView != null)
                    {
                        LogService.ConsoleWriteLineDebug("InvalidateSurface 2");
                        SkiaCanvasView.InvalidateSurface();
                    }
                });
            }
            IsLoading = false;
        }

        /// <summary>
        /// Returns false only when another operation is running or the crop is too small. It
        /// returns true otherwise, including when the server rejects the page. SaveChangesAsk
        /// relies on this to decide whether the user stays.
        /// </summary>
        private async Task<bool> SavePageAsync()
        {
            var media = string.Empty;
            preview = string.Empty;

            if (IsLoading)
                return false;

            IsLoading = true;
            using var dlg = DialogService.GetProgress(AppResources.Please_Wait) as ProgressDialog;
            {
                // Asks for a full redraw, so the preview snapshot reflects every part of the page.
                PhotoBookPage.RefreshType = RefreshCanvasContentType.All;
                await Task.Delay(200);
                // Media stays empty when no new image was chosen. In that case only the page data
                // and preview are sent.
                if (imageByteArray != null)
                    media = Convert.ToBase64String(imageByteArray);

                if (CurrentImage() != null)
                {
                    var info = PdfGeneratorService.GetPrintProductImageData(
                                PhotoBookPage.ImageFormatType, 
                                PhotoBookPage.PageTemplateType, 
                                new BookTemplateTypeMetaData(PhotoBook.ProductType, PrintSize.Standard));
                    // Both crop sides are compared to the product minimums after rounding to whole
                    // pixels. For example, with MinWidth 1200 and a crop from 100 to 1000, 900 is
                    // too small: an alert appears and nothing is uploaded.
                    if (info.MinWidth > Convert.ToInt32(PhotoBookPage.CropRight - PhotoBookPage.CropLeft) || info.MinHeight > Convert.ToInt32(PhotoBookPage.CropBottom - PhotoBookPage.CropTop))
                    {
                        IsLoading = false;
                        await DialogService.ShowAlertAsync(AppResources.Image_To_Small_Please_Change_Edit_Selection_Of_Image, AppResources.GarriTix, AppResources.Ok);
                        return false;
                    }
                }

                // Clearing the flag before queueing the repaint makes sure the paint handler that
                // runs takes the snapshot branch. Without a canvas view, the flag is reset
                // immediately, so the loop below ends with no preview.
                redrawForSaveDone = false;
                MainThread.BeginInvokeOnMainThread(() => {
                    if (SkiaCanvasView != null)
                    {
                        LogService.ConsoleWriteLineDebug("InvalidateSurface 3");
                        SkiaCanvasView.InvalidateSurface();
                    }
                    else
                        redrawForSaveDone = true;
                });

                // Spins until the paint handler that this method just queued has encoded the
                // preview and set redrawForSaveDone back to true. If a paint returns early because
                // isRendering is already set, the paint still running resets the flag. A page id
                // of 0 or a missing canvas view sets the flag back without a preview.
                while(!redrawForSaveDone)
                {
                    await Task.Delay(300);
                }

                // Uploads the page with the base64 media and preview. Both strings may be empty.
                var result = await _clubAppPhotoBook.SavePhotoBookPage(PhotoBookPage, media, preview);
                // On failure the page keeps its changes and unsaved image, so the user can retry,
                // but the method still returns true.
                if (!result.WasSuccessful || result.Model == null)
                {
                    IsLoading = false;
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                }
                else
                {
                    preview = string.Empty;
                    imageByteArray = null;
                    if (PhotoBook != null)
                    {
                        //Update the photo book page in the photo book
                        var pageToChange = PhotoBook.Pages.FirstOrDefault(x => x.PhotoBookPageId == result.Model.PhotoBookPageId);
                        if (pageToChange != null)
                        {
                            var pageToChangeIndex = PhotoBook.Pages.IndexOf(pageToChange);
                            PhotoBook.Pages[pageToChangeIndex] = result.Model;
                        }
                    }

                    //Update our photo book
                    ResetPageRelatedPropertys();
                    // The returned model becomes the working page directly rather than as a clone.
                    // When the id was found above, the same object also sits in PhotoBook.Pages.
                    PhotoBookPage = result.Model;
                    PhotoBookPage.IsChanged = false;
                    PhotoBookPage.RefreshCanvas = false;
                }
                IsLoading = false;
                return true;
            }
        }


        /// <summary>
        /// Handles a crop result from the messenger. New bytes are kept only when the image
        /// changed, and the crop bounds and format are always copied. The page is repainted and
        /// marked changed. Any exception is logged with an info entry, and the method returns
        /// false.
        /// </summary>
        private bool UpdateBitMap(PhotoCropResult result)
        {
            try
            {
                IsLoading = true;
                using var dlg = DialogService.GetProgress(AppResources.Please_Wait) as ProgressDialog;
                {
                    if (result.ImageChanged)
                    {
                        imageByteArray = result.ByteArray;
                        // Going through the ImageNotSaved setter marks the page changed, sets
                        // HasImageNotSaved and raises the refresh level to at least Image.
                        ImageNotSaved = SKBitmap.Decode(result.ByteArray);
                        FileResult = result.FileResult;
                    }
                    PhotoBookPage.BaseImageWidth = result.Width;
                    PhotoBookPage.BaseImageHeight = result.Height;
                    PhotoBookPage.CropLeft = result.Left;
                    PhotoBookPage.CropTop = result.Top;
                    PhotoBookPage.CropRight = result.Right;
                    PhotoBookPage.CropBottom = result.Bottom;
                    PhotoBookPage.ImageFormatType = result.ImageFormat;
                    // Crop and format changes need a full redraw, and this overrides the Image
                    // level the setter may have set.
                    PhotoBookPage.RefreshType = RefreshCanvasContentType.All;

                    // The caption depends on imageByteArray, which has no notifying property of
                    // its own.
                    OnPropertyChanged(nameof(TitleUploadEditImage));

                    MainThread.BeginInvokeOnMainThread(() => {
                        if(SkiaCanvasView != null)
                        {
                            LogService.ConsoleWriteLineDebug("InvalidateSurface 4");
                            SkiaCanvasView.InvalidateSurface();
                        }
                    });
                    PhotoBookPage.IsChanged = true;
                }
                IsLoading = false;
                return true;
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object>
                {
                    { "Info", "Error in UpdateBitMap photo book page edit." }
                };
                LogService.ReportError(ex, properties);
                return false;
            }
        }


        /// <summary>
        /// Opens the template picker as a modal, passing it the working page and this view model.
        /// The picker can then call ChangeTemplate here with its choice.
        /// </summary>
        private async Task ChangeTemplateAsync()
        {
            var template = ServiceHelper.GetService<PhotoBookPageChangeTemplateView>();
            ((PhotoBookPageChangeTemplateViewModel)template.BindingContext).ApplyQueryAttributes(new Dictionary<string, object>
            {
                {nameof(PhotoBookPageV2), _photoBookPage},
                {nameof(MyProductsPageEditViewModel), this}
            });
            await PushModal(template);
        }

        /// <summary>
        /// This view model receives crop results only through the message registered in the
        /// constructor, which UpdateBitMap handles. The previous FileResult is passed in together
        /// with the product type.
        /// </summary>
        private async Task PickOrShootPhoto()
        {
            await pdfGeneratorService.PickOrShootPhoto(PhotoBookPage, FileResult, 
                                                        returnBytesCroppedArea: false,
                                                        productType: PhotoBook.ProductType);
        }

        /// <summary>
        /// Applies a template chosen in the picker. A null page only repaints the canvas. Otherwise
        /// the template type is copied and the crop is reset for the new template's image format,
        /// without a repaint of its own. The working page is then replaced by a clone of itself,
        /// which makes SetProperty raise change notifications.
        /// </summary>
        public void ChangeTemplate(PhotoBookPageV2? page)
        {
            PhotoBookPage.RefreshType = RefreshCanvasContentType.All;
            if (page == null)
            {
                MainThread.BeginInvokeOnMainThread(() => {
                    if (SkiaCanvasView != null)
                    {
                        LogService.ConsoleWriteLineDebug("InvalidateSurface 5");
                        SkiaCanvasView.InvalidateSurface();
                    }
                });
                return;
            }
            PhotoBookPage.PageTemplateType = page.PageTemplateType;
            PhotoBookPage.RefreshType = RefreshCanvasContentType.All;
            // Runs before the clone, so the crop values it computes are carried into the new
            // object. If IsLoading is true at this moment, the format and crop stay as they were.
            ImageFormatAsync(page.ImageFormatType, false);
            PhotoBookPage.IsChanged = true;
            PhotoBookPage = _photoBookPage.Clone();
            // IsChanged is set again on the clone, so the new working page is marked as edited.
            PhotoBookPage.IsChanged = true;
            
            MainThread.BeginInvokeOnMainThread(() => {
                if (SkiaCanvasView != null)
                {
                    LogService.ConsoleWriteLineDebug("InvalidateSurface 6");
                    SkiaCanvasView.InvalidateSurface();
                }
            });
        }
        #endregion [Methods]
    }
}
