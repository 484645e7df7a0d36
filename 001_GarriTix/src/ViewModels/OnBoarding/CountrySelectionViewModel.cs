/*
 * Drives the onboarding country picker. Each of the five country commands funnels into one method.
 * That method checks connectivity, stores the chosen market in the settings service and reports it
 * to analytics. It moves on to the welcome page only when the backend status check passes.
 * Constructing the view model clears any previously stored country.
 */
using System.Windows.Input;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding
{
    public class CountrySelectionViewModel : BaseViewModel
    {
        private readonly ISettingsService settingsService;
        private readonly IAnalyticsService analyticsService;

        public CountrySelectionViewModel(ISettingsService settingsService, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.settingsService = settingsService;
            // Resetting to Undefined on every construction keeps the stored country cleared until
            // a button is pressed and SelectCountry gets past its connectivity check.
            this.settingsService.UserCountry = CountryEnum.Undefined;
            this.analyticsService = analyticsService;
        }

        private async Task SelectCountry(CountryEnum country)
        {
            // Without internet access the method returns before the country is stored or reported.
            if (!InternetConnectionHelper.InternetAccess(DialogService, true))
                return;

            settingsService.UserCountry = country;
            analyticsService.SetUserProperty("SelectedMarket", country.ToString());
            analyticsService.LogEvent("SelectedMarket", "Market", country.ToString());
            // The country is already saved and logged by this point, so a false backend result
            // leaves it stored while the user stays on this page.
            if (await App.CheckBackendStatus(false))
            {
                await GoToAsync($"WelcomeView", new Dictionary<string, object> { { "ShowBackButton", true } });
            }
        }

        public ICommand SwedenCommand => new Command(async () => await SelectCountry(CountryEnum.Sweden));

        public ICommand DenmarkCommand => new Command(async () => await SelectCountry(CountryEnum.Denmark));

        public ICommand NorwayCommand => new Command(async () => await SelectCountry(CountryEnum.Norway));

        public ICommand FinlandCommand => new Command(async () => await SelectCountry(CountryEnum.Finland));

        public ICommand EnglishGlobalCommand => new Command(async () => await SelectCountry(CountryEnum.EnglishGlobal));
    }
}
