/*
 * Loads the list of offers the first time the page appears and opens the details page for a tapped
 * offer. RefreshAsync drops entries with OfferId 0, shows the Empty state when none remain, and
 * otherwise wraps each body in a centred div before publishing the list. Navigation to the details
 * view passes the offer id under the "OfferId" key, which the details view model reads. A
 * two-second guard on lastClickTime ignores repeated taps.
 */
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OffersBenefits
{
    public class OffersAndBenefitsViewModel : BaseViewModel
    {
        private readonly IClubAppOffers clubAppOffers;
        private List<OffersResponse> _offers = new ();
        public ListView OffersListView;
        /// <summary>
        /// Starts a day in the past so the first tap always passes the two-second check.
        /// </summary>
        private DateTime lastClickTime = DateTime.Now.AddDays(-1);

        public OffersAndBenefitsViewModel(IClubAppOffers clubAppOffers,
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
            this.clubAppOffers = clubAppOffers;
            ShowNavbarBackButton = true;
        }

        private async Task ReadMoreExecute(object e)
        {
            // Taps less than 2000 ms after the last accepted one are ignored. Example: a tap at 0
            // s navigates, a tap at 1.5 s is dropped, and a tap at 2.1 s navigates. The check
            // relies on DateTime.Now, so a change to the clock moves the window.
            if ((DateTime.Now - lastClickTime).TotalMilliseconds > 2000)
            {
                lastClickTime = DateTime.Now;
                // The command parameter must be an OffersResponse, or the cast throws.
                var offer = (OffersResponse)e;
                AnalyticsService.LogEvent("OffersBenefits", "ReadMoreCliced", offer.Heading);
                await GoToAsync("OffersAndBenefitsDetailsView", new Dictionary<string, object>() { { "OfferId", offer.OfferId } });
            }
        }
        public ICommand ReadMoreCommand => new Command(async (e) => await ReadMoreExecute(e));
       
        public List<OffersResponse> Offers
        {
            get => _offers;
            set => SetProperty(ref _offers, value);
        }

        public override async Task OnAppearingAsync()
        {
            // Only the first appearance loads; later appearances keep the list already shown.
            if (FirstTimeAppearing)
                await RefreshAsync(TsViewState.Loading);
            await base.OnAppearingAsync();
        }

        public override async Task RefreshAsync(TsViewState viewState = TsViewState.None, bool showProgress = true)
        {
            SetCurrentState(viewState);
            if (InternetConnectionHelper.InternetAccess(DialogService))
            {
                var response = await clubAppOffers.GetOffers();
                // A successful response with a null model changes neither the list nor the state.
                if (!response.WasSuccessful)
                {
                    StateErrorMessage = response.ErrorMessage;
                    SetCurrentState(TsViewState.Error);
                }
                else if (response.Model is not null)
                {
                    // Zero-id entries are removed before the count check, so a response holding
                    // only such entries shows the Empty state.
                    response.Model.RemoveAll(x => x.OfferId == 0);
                    if (response.Model.Count == 0)
                    {
                        SetCurrentState(TsViewState.Empty);
                    }

                    else
                    {
                        foreach (var item in response.Model)
                        {
                            // Edits the response items in place; each refresh wraps a freshly
                            // fetched body, so the markup is not nested.
                            item.BodyTextHTML = "<div style='text-align:center'>" + item.BodyTextHTML +  "</div>";
                        }
                        Offers = response.Model;
                        SetCurrentState(TsViewState.Content);
                    }
                }
            }
        }
    }
}
