/*
 * Shows one offer whose id arrives through the navigation query and loads its details from the
 * offers API. ApplyQueryAttributes stores the id and calls RefreshAsync, which fetches the details
 * and derives the flags for the FAQ section, bullets, link button and first image. FAQ items
 * behave as an accordion through ShowMoreLessExecute, which keeps at most one question open at a
 * time. ReadMoreExecute asks the members API for a single sign-on redirect for the offer page and
 * falls back to the plain page URL when no redirect is returned.
 */
using System.Collections.ObjectModel;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OffersBenefits
{
    public class OffersAndBenefitsDetailsViewModel : BaseViewModel
    {
        private readonly IClubAppOffers clubAppOffers;
        private readonly IClubAppMembers clubAppMembers;
        /// <summary>
        /// Set from the "OfferId" query entry and read by RefreshAsync, so it must be assigned
        /// before any refresh.
        /// </summary>
        private int _currentOfferId;
        private ObservableCollection<CarouselItem> _carouselItems = new ();
        private OfferDetailsResponse _offerDetails = new ();
        private bool _showFaq;
        private bool _showBullets;
        private bool _showGotoUrlButton;
        private int _selectedCarouselPosition;
        private string _firstImage = "";

        public OffersAndBenefitsDetailsViewModel(
            IClubAppOffers clubAppOffers,
            IClubAppMembers clubAppMembers,
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions) 
            : base(
                dialogService,
                analyticsService,
                internetConnectionHelper,
                logService,
                platformFunctions)
        {
            this.clubAppMembers = clubAppMembers;
            this.clubAppOffers = clubAppOffers;
            IsLoading = true;
            ShowNavbarBackButton = true;
        }
        
        /// <summary>
        /// A non-empty query must hold "OfferId" as a boxed int; a missing key or another type
        /// makes the cast throw. The Content state set here is replaced by Loading inside
        /// RefreshAsync.
        /// </summary>
        public override async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (0 < query.Count)
            {
                _currentOfferId = (int)query["OfferId"];
                SetCurrentState(TsViewState.Content);
                await RefreshAsync(TsViewState.Loading,true);
                base.ApplyQueryAttributes(query);
            }
        }

        public ICommand ReadMoreCommand => new Command(async () => await ReadMoreExecute());
        
        public ICommand ShowMoreLessCommand => new Command<object>(ShowMoreLessExecute);
        
        public ObservableCollection<CarouselItem> CarouselItems
        {
            get => _carouselItems;
            set => SetProperty(ref _carouselItems, value);
        }
        
        public OfferDetailsResponse OfferDetails
        {
            get => _offerDetails;
            set => SetProperty(ref _offerDetails, value);
        }
        
        public bool ShowFaq
        {
            get => _showFaq;
            set => SetProperty(ref _showFaq, value);
        }
        
        public bool ShowBullets
        {
            get => _showBullets;
            set => SetProperty(ref _showBullets, value);
        }

        public bool ShowGotoUrlButton
        {
            get => _showGotoUrlButton;
            set => SetProperty(ref _showGotoUrlButton, value);
        }

        public int SelectedCarouselPosition
        {
            get => _selectedCarouselPosition;
            set => SetProperty(ref _selectedCarouselPosition, value);
        }

        public string FirstImage
        {
            get => _firstImage;
            set => SetProperty(ref _firstImage, value);
        }

        /// <summary>
        /// Closes every other open FAQ whose question text differs from the tapped one, then
        /// toggles the tapped one. Rotation turns the indicator: 180 when open, 0 when closed. For
        /// example, with A open, tapping B closes A (0) and opens B (180); tapping B again closes
        /// B. An item with the same question text as the tapped one is not closed.
        /// </summary>
        private void ShowMoreLessExecute(object e)
        {
            // Any parameter that is not a Faq is ignored.
            if (e is not Faq currentFaq) return;
            var q = currentFaq.Question;
            if (OfferDetails.OfferFaqs is null) return;
            foreach (var faq in OfferDetails.OfferFaqs)
            {
                if (faq.ShowAnswer && faq.Question != q && faq.ShowAnswer)
                {
                    faq.ShowAnswer = false;
                    faq.Rotation = 0;
                }
            }
            if (currentFaq.ShowAnswer)
            {
                currentFaq.ShowAnswer = false;
                currentFaq.Rotation = 0;
            }
            else
            {
                currentFaq.ShowAnswer = true;
                currentFaq.Rotation = 180;
            }
        }

        private async Task ReadMoreExecute()
        {
            try
            {
                // The event is logged on every tap, even when PageUrl is empty and nothing opens.
                AnalyticsService.LogEvent("OffersBenefits", "GoToOfferUrlClicked", OfferDetails.Heading);
                if (OfferDetails.PageUrl.Length > 0)
                {
                    // The "offer" label and the page URL are passed to single sign-on. Only a
                    // successful result with a model leads to its RedirectUrl; any other result
                    // falls through to the plain URL.
                    var result = await clubAppMembers.SingleSignOn("offer", OfferDetails.PageUrl);

                    if (result is { WasSuccessful: true } && result.Model is not null)
                    {
                        await Launcher.OpenAsync(new Uri(result.Model.RedirectUrl));
                        return;
                    }
                    
                    await Launcher.OpenAsync(new Uri(OfferDetails.PageUrl));
                }
            }
            catch (Exception ex)
            {
                var errorInfo = new Dictionary<string, object>() { { "Info", "Error in OffersAndBenefitsDetailsViewModel ReadMoreExecute" }, };
                LogService.ReportError(ex, errorInfo);
            }
        }

        public override async Task RefreshAsync(TsViewState viewState = TsViewState.None, bool showProgress = true)
        {
            // Hidden first, so the button stays hidden after an error or when there is no
            // connection.
            ShowGotoUrlButton = false;
            SetCurrentState(viewState);
            // Without a connection no request is sent and the view stays in the state passed in.
            if (InternetConnectionHelper.InternetAccess(DialogService))
            {
                var response = await clubAppOffers.GetOfferDetails(_currentOfferId);
                if (!response.WasSuccessful || response.Model is null)
                {
                    StateErrorMessage = response.ErrorMessage;
                    SetCurrentState(TsViewState.Error);
                }

                else
                {
                    SetCurrentState(TsViewState.Content);
                    OfferDetails = response.Model;
                    // Updated only when there is at least one image; otherwise the previous value
                    // stays, which starts as an empty string.
                    if (OfferDetails.Images.Count > 0)
                        FirstImage = OfferDetails.Images[0]; 
                    // The null-conditional makes a null FAQ list compare as false, hiding the
                    // section.
                    ShowFaq = OfferDetails.OfferFaqs?.Count > 0;
                    ShowBullets = !string.IsNullOrEmpty(OfferDetails.OfferBulletsTitle) || !string.IsNullOrEmpty(OfferDetails.OfferBulletsTitle);
                    ShowGotoUrlButton = !string.IsNullOrEmpty(OfferDetails.PageUrl);
                }
            }
        }
    }
 }
