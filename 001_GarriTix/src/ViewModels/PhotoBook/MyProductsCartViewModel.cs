/*
 * Opens the member's shopping cart inside an embedded web view. It signs on with the "cart" target
 * and loads the returned redirect URL into WebView, and a progress dialog stays up until a
 * navigation reaches a URL containing "mobile-cart". The hosting view must assign WebView before
 * OnAppearingAsync runs, because the Navigated handler is attached there and removed in CleanUp.
 * Two commands lead elsewhere: one goes to the checkout route, and the other signs on again and
 * opens the point shop in the external browser.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Resources.Translations;
using GarriTix.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using Acr.UserDialogs;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Helpers;

namespace GarriTix.ViewModels.PhotoBook
{
    public class MyProductsCartViewModel
        : BaseViewModel
    {
        private readonly IClubAppMembers clubAppMembers;
        /// <summary>
        /// Created once with empty text. It is shown in OnAppearingAsync and hidden either there,
        /// on failure, or by webOnNavigated.
        /// </summary>
        private ProgressDialog progressDialog;
		/// <summary>
		/// The view sets this public field before the page appears. While it is null, nothing is
		/// loaded.
		/// </summary>
		public TmExtendedWebView WebView;

		public MyProductsCartViewModel(IClubAppMembers clubAppMembers, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService,platformFunctions)
        {
            this.clubAppMembers = clubAppMembers;
            this.progressDialog = (ProgressDialog)base.DialogService.GetProgress("");
        }

		public override void CleanUp()
		{
            if (WebView != null)
            {
                WebView.Navigated -= webOnNavigated;
            }
            base.CleanUp();
		}

        public override async Task OnAppearingAsync()
        {
            this.IsLoading = true;
            // Both stay on across the sign-on await. Which path turns them off depends on the
            // result below.
            this.progressDialog.Show();

            var result = await this.clubAppMembers.SingleSignOn("cart", "");

            if (result != null)
            {
                // When sign-on fails or no WebView has been assigned, no navigation starts, so the
                // progress dialog is hidden and IsLoading is cleared below.
                if (result.WasSuccessful && result.Model != null && WebView != null)
                {
                    // The handler is attached before Source is set so that the navigation started
                    // by the next line is observed.
                    WebView.Navigated += webOnNavigated;
                    WebView.Source = new UrlWebViewSource { Url = result.Model.RedirectUrl };
                }

            }

            // This is the exact negation of the navigation condition above, so each appearance
            // ends the loading state through exactly one path.
            if (result == null || !result.WasSuccessful || result.Model == null || WebView == null)
            {
                this.IsLoading = false;
                this.progressDialog.Hide();
            }

             await base.OnAppearingAsync();
        }

		private void webOnNavigated(object sender, WebNavigatedEventArgs e)
		{
            // IsLoading clears on every navigation, but the dialog hides only for a "mobile-cart"
            // URL. An intermediate redirect therefore leaves the dialog showing until the cart
            // page itself loads.
            this.IsLoading = false;
			LogService.ConsoleWriteLineDebug(((UrlWebViewSource)e.Source).Url);

            if (e.Source != null && ((UrlWebViewSource)e.Source).Url.Contains("mobile-cart"))
            {
                this.progressDialog.Hide();
				LogService.ConsoleWriteLineDebug("Hide progress dialog");
            }
		}

		/// <summary>
		/// Each read of these properties builds a new Command instance.
		/// </summary>
		public ICommand GotoPointShopCommand => new Command(async () => await GotoPointShopAsync());
		public ICommand GoToCheckoutCommand => new Command(async () => await GotoCheckout());

		private async Task GotoCheckout()
		{
			await GoToAsync("MyProductsCheckoutView");
		}

        private async Task GotoPointShopAsync()
        {
            // This sign-on is separate from the cart one. It passes only the "pointshop" target.
            var result = await this.clubAppMembers.SingleSignOn("pointshop");

            if (!result.WasSuccessful || result.Model == null)
            {
                // The sign-on error text is shown with no title.
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
            else
            {
                AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "PointShopWeb");
                // UTM parameters tagged with this class's name are appended to the redirect URL
                // before it is handed to the system launcher.
                await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(result.Model.RedirectUrl, this.GetType().Name)));
            }

        }
    }
}
