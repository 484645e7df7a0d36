/*
 * Backs the photo book delete confirmation. The navigation query supplies the book, which fills
 * the confirmation title. The delete command removes the book through the photo book API, showing
 * an error alert on failure, or a toast and a jump to the photo book route on success.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook
{
    public class PhotoBookRemoveViewModel : BaseViewModel
    {
        private readonly IClubAppPhotoBooks _clubAppPhotoBook;
        public bool _okRemoveBook;
        /// <summary>
        /// Replaced by the book from the query; the empty default is what DeleteAsync would send if
        /// no query arrived.
        /// </summary>
        public PhotoBookV2 PhotoBookOverview { get; set; } = new PhotoBookV2();
        public string RemoveTitle { get; private set; } = "";
        public PhotoBookRemoveViewModel(IClubAppPhotoBooks clubAppPhotoBook, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
           : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
            _clubAppPhotoBook = clubAppPhotoBook;
        }

        public bool OkRemoveBook
        {
            get => _okRemoveBook;
            set => SetProperty(ref _okRemoveBook, value);
        }

        public ICommand DeleteCommand => new Command(async () => await DeleteAsync());

        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.Count > 0)
            {
                // Any non-empty query must carry a PhotoBookV2 under this key, since the indexer
                // throws when the key is absent.
                PhotoBookOverview = (PhotoBookV2)query["PhotoBookV2"];

                RemoveTitle = string.Format(AppResources.Are_You_Sure_You_Want_To_Delete_The_Photo_Book_BookName, PhotoBookOverview.Title);
                // RemoveTitle has a plain setter that does not notify, so the change is raised
                // here by hand for the binding.
                OnPropertyChanged(nameof(RemoveTitle));
                IsLoading = false;
                base.ApplyQueryAttributes(query);
            }
        }

        private async Task DeleteAsync()
        {
            // The progress dialog is disposed both on the failure return and after navigation.
            using (var dlg = DialogService.GetProgress(""))
            {
                var result = await _clubAppPhotoBook.RemovePhotoBook(PhotoBookOverview);

                if (!result.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                    return;
                }

                DialogService.ShowToast(string.Format(AppResources.The_Photo_Book_BookName_Has_Now_Been_Removed, PhotoBookOverview.Title), 3);
                // The leading // makes this an absolute Shell route to the photo book section
                // rather than a push onto the current stack.
                await GoToAsync("//PhotoBook");
            }
        }
    }
}
