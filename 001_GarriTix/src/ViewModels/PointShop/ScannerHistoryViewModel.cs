/*
 * Shows the user's point history along with the current points and campaign-code balances. The
 * history is loaded only on the first appearance, and its size decides whether the list or an
 * empty-state text is shown. Every appearance refreshes both balances in parallel, and IsFluidUp
 * reflects whether both are non-negative. The Display properties show a negative balance as "-".
 */
using System.Collections.ObjectModel;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PointShop
{
    public class ScannerHistoryViewModel : BaseViewModel
    {
        private readonly IClubAppPointsShop clubAppPointsShop;
        private ObservableCollection<PointHistoryResponse> _history;
        private bool _showList;
        private bool _queriedForData;
        private bool _showText;
        private int _brivanoPoints;
        private int _campaignCodes;
        private bool _isFluidUp;

        public ScannerHistoryViewModel(
            IClubAppPointsShop clubAppPointsShop,
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions
        )
            : base(
                dialogService,
                analyticsService,
                internetConnectionHelper,
                logService,
                platformFunctions
            )
        {
            ShowNavbarBackButton = true;
            this.clubAppPointsShop = clubAppPointsShop;
            // ShowText keeps its default of false, so neither the list nor the empty text shows
            // until the history fetch returns a list.
            _showList = false;
            _brivanoPoints = 0;
            IsFluidUp = true;
            _history = new ObservableCollection<PointHistoryResponse>();
        }

        public override async Task OnAppearingAsync()
        {
            // Later appearances keep the loaded list and refresh only the balances.
            if (FirstTimeAppearing)
            {
                IsLoading = true;

                var result = await clubAppPointsShop.GetPointsHistory();

                IsLoading = false;

                if (result.WasSuccessful)
                {
                    var list = result.Model;

                    if (list != null)
                    {
                        // Exactly one of these becomes true once a list arrives; a failed call or
                        // a null model leaves both false.
                        ShowList = list.Count > 0;
                        ShowText = list.Count == 0;
                        History = new ObservableCollection<PointHistoryResponse>(list);
                    }
                }
                // Set even when the fetch failed, so it marks that a query was made, not that data
                // arrived.
                QueriedForData = true;
            }

            await UpDatePointsAndCodes();

            await base.OnAppearingAsync();
        }

        public ObservableCollection<PointHistoryResponse> History
        {
            get => _history;
            set => SetProperty(ref _history, value);
        }

        public bool ShowList
        {
            get => _showList;
            set => SetProperty(ref _showList, value);
        }

        public bool QueriedForData
        {
            get => _queriedForData;
            set => SetProperty(ref _queriedForData, value);
        }

        public bool ShowText
        {
            get => _showText;
            set => SetProperty(ref _showText, value);
        }

        public int BrivanoPoints
        {
            get => _brivanoPoints;
            set
            {
                SetProperty(ref _brivanoPoints, value);
                // The display string is derived from BrivanoPoints, so its change is raised on
                // every set.
                OnPropertyChanged(nameof(BrivanoPointsDisplay));
            }
        }

        public string BrivanoPointsDisplay =>
            BrivanoPoints >= 0 ? BrivanoPoints.ToString() : "-";

        public int CampaignCodes
        {
            get => _campaignCodes;
            set
            {
                SetProperty(ref _campaignCodes, value);
                OnPropertyChanged(nameof(CampaignCodesDisplay));
            }
        }

        public string CampaignCodesDisplay =>
            CampaignCodes >= 0 ? CampaignCodes.ToString() : "-";

        public bool IsFluidUp
        {
            get => _isFluidUp;
            set => SetProperty(ref _isFluidUp, value);
        }

        #region Private methods

        /// <summary>
        /// A failure is logged with context and the property keeps its previous value, which is 0
        /// on the first appearance. Exceptions from the service call are therefore logged here
        /// rather than passed up to OnAppearingAsync.
        /// </summary>
        private async Task GetBrivanoPointsAsync()
        {
            try
            {
                BrivanoPoints = await clubAppPointsShop.GetCurrentPoints();
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object>
                {
                    { "Info", "Error in GetBrivanoPointsAsync ScannerHistoryViewModel" }
                };
                LogService.ReportError(ex, properties);
            }
        }

        private async Task GetCampaignCodesAsync()
        {
            try
            {
                CampaignCodes = await clubAppPointsShop.GetCurrentCampaignCodes();
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object>
                {
                    { "Info", "Error in GetCampaignCodesAsync ScannerHistoryViewModel" }
                };
                LogService.ReportError(ex, properties);
            }
        }

        /// <summary>
        /// Both requests run at the same time, and each getter catches its own exceptions.
        /// IsFluidUp becomes false if either balance is negative.
        /// </summary>
        private async Task UpDatePointsAndCodes()
        {
            await Task.WhenAll([GetBrivanoPointsAsync(), GetCampaignCodesAsync()]);

            IsFluidUp = BrivanoPoints >= 0 && CampaignCodes >= 0;
        }

        #endregion
    }
}
