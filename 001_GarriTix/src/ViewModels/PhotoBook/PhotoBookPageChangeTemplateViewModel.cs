/*
 * Drives a modal picker of page layouts for one photo book page. The opening navigation passes in
 * the editing view model and the page being edited. The page is expanded into a list of seven
 * candidate layouts, with the current one marked selected. Picking a layout or closing calls back
 * into the parent's ChangeTemplate, with null on close, and then removes the modal page.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Models;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook
{
    public class PhotoBookPageChangeTemplateViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only from the navigation query. If it was never passed, or is of another type, both
        /// commands still close the modal but skip the callback.
        /// </summary>
        private MyProductsPageEditViewModel _parentViewModel;
        private ObservableCollection<PhotoBookPageV2> _pagesTypObservable = new();
        public PhotoBookPageChangeTemplateViewModel(IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
   : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
        }

        public ObservableCollection<PhotoBookPageV2> PagesTypObservable
        {
            get => _pagesTypObservable;
            set => SetProperty(ref _pagesTypObservable, value);
        }

        /// <summary>
        /// The command parameter is the tapped candidate from PagesTypObservable, which
        /// ChangeTemplateAsync casts straight to PhotoBookPageV2.
        /// </summary>
        public ICommand ChangeTemplateCommand => new Command(async (e) => await ChangeTemplateAsync(e));
        public ICommand CloseCommand => new Command(async () => await CloseAsync());


        private async Task CloseAsync()
        {
            if (_parentViewModel != null)
            {
                // Closing still calls the parent, with null in place of a chosen page.
                _parentViewModel.ChangeTemplate(null);
            }

            await RemoveModalPageAsync();
        }
        private async Task ChangeTemplateAsync(object e)
        {
            var page = (PhotoBookPageV2)e;
            // The progress dialog stays up through the short delay, the parent update and the
            // modal removal, and is disposed when the using block ends.
            using (var dlg = DialogService.GetProgress(AppResources.Please_Wait))
            {
                await Task.Delay(200);

                if (_parentViewModel != null)
                {
                    _parentViewModel.ChangeTemplate(page);
                }

                await RemoveModalPageAsync();
            }
        }

        /// <summary>
        /// Builds the candidate list from the page being edited. Each entry copies its PageNumber,
        /// so the parent can match it to the page being changed. The welcome and all standard photo
        /// entries copy its color theme, while the emoji and info entries are fixed to White.
        /// </summary>
        private void GetPagesTypObservable(PhotoBookPageV2 page)
        {
            var pages = new ObservableCollection<PhotoBookPageV2>
            {
                new PhotoBookPageV2()
                {
                    // The welcome entry is marked selected on template type alone, whatever the
                    // page's image format.
                    PageTemplateType = PageTemplateType.WelcomeStandard,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_welcomestandard.jpeg",
                    PageNumber = page.PageNumber,
                    IsSelected = page.PageTemplateType == PageTemplateType.WelcomeStandard,
                    ColorThemeType = page.ColorThemeType
                },

                new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.EmojiStandard,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_emojstandard.png",
                    PageNumber = page.PageNumber,
                    IsSelected = page.PageTemplateType == PageTemplateType.EmojiStandard,
                    ColorThemeType = ColorThemeType.White
                },
                new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.MyInfoStandard,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_myinfostandard.jpeg",
                    ImageFormatType = ImageFormatType.Square,
                    PageNumber = page.PageNumber,
                    IsSelected = page.PageTemplateType == PageTemplateType.MyInfoStandard,
                    ColorThemeType = ColorThemeType.White
                },
                new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.StandardPhoto,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_landscape.jpeg",
                    ImageFormatType = ImageFormatType.Landscape,
                    PageNumber = page.PageNumber,
                    IsSelected = (page != null) && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.Landscape,
                    ColorThemeType = page.ColorThemeType
                },
                new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.StandardPhoto,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_squre.jpeg",
                    ImageFormatType = ImageFormatType.Square,
                    PageNumber = page.PageNumber,
                    IsSelected = (page != null) && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.Square,
                    ColorThemeType = page.ColorThemeType
                },
                new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.StandardPhoto,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_fullscreen.jpeg",
                    ImageFormatType = ImageFormatType.Fullscreen,
                    PageNumber = page.PageNumber,
                    IsSelected = (page != null) && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.Fullscreen,
                    ColorThemeType = page.ColorThemeType
                },
            };

            // The seventh, portrait entry depends on which side of the spread the page sits: a
            // left-aligned page gets the left image, any other page the right one. Example: a
            // StandardPhoto page in Portrait format that is not left-aligned marks only this
            // right-hand entry selected, while the same page in Square format marks only the
            // square entry.
            if (page.PageIsLeftAlignedInBook)
            {
                pages.Add(new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.StandardPhoto,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_left.jpeg",
                    ImageFormatType = ImageFormatType.Portrait,
                    PageNumber = page.PageNumber,
                    IsSelected = (page != null) && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.Portrait,
                    ColorThemeType = page.ColorThemeType
                });
            }
            else
            {
                pages.Add(new PhotoBookPageV2()
                {
                    PageTemplateType = PageTemplateType.StandardPhoto,
                    ImageCacheName = "GarriTix.Resources.EmbeddedImages.photopage_standardphoto_right.jpeg",
                    ImageFormatType = ImageFormatType.Portrait,
                    PageNumber = page.PageNumber,
                    IsSelected = (page != null) && page.PageTemplateType == PageTemplateType.StandardPhoto && page.ImageFormatType == ImageFormatType.Portrait,
                    ColorThemeType = page.ColorThemeType
                });
            }

            // Replacing the whole collection through the property raises one property change for
            // the new list.
            PagesTypObservable = pages;
        }

        /// <summary>
        /// An empty query is ignored entirely, including the base call. Otherwise the parent
        /// reference and the page are each read only when their key is present, the parent first.
        /// </summary>
        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                if (query.Any(x => x.Key == "MyProductsPageEditViewModel"))
                {
                    // The as cast yields null for a value of another type rather than throwing.
                    _parentViewModel = query["MyProductsPageEditViewModel"] as MyProductsPageEditViewModel;
                }

                if (query.Any(x => x.Key == "PhotoBookPageV2"))
                {
                    // Unlike the parent, this value is cast directly, so it must be a
                    // PhotoBookPageV2.
                    GetPagesTypObservable((PhotoBookPageV2)query["PhotoBookPageV2"]);
                }
                base.ApplyQueryAttributes(query);
            }
        }
    }
}
