/*
 * Loads the photobook checkout inside an embedded web view. It signs on with the "photobook"
 * target and navigates WebView to the returned redirect URL, keeping a progress dialog up until a
 * navigation reaches a URL containing "pointshopv2checkout". The hosting view must assign WebView
 * before OnAppearingAsync, which attaches the Navigated handler that CleanUp later removes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using Acr.UserDialogs;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Helpers;

namespace GarriTix.ViewModels.PhotoBook
{
    public class MyProductsCheckoutViewModel
        : BaseViewModel
    {
        private readonly IClubAppMembers clubAppMembers;
        private ProgressDialog progressDialog;
		/// <summary>
		/// Assigned by the view. If it is still null when the page appears, the failure branch runs
		/// and nothing loads.
		/// </summary>
		public TmExtendedWebView WebView;

		public MyProductsCheckoutViewModel(IClubAppMembers clubAppMembers, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.clubAppMembers = clubAppMembers;
            // A single dialog instance is reused on every appearance.
            this.progressDialog = (ProgressDialog)base.DialogService.GetProgress("");
        }

		public override void CleanUp()
		{
            if (WebView != null)
            {
                // Detaching stops navigations that finish after cleanup from updating this view
                // model.
                WebView.Navigated -= webOnNavigated;
            }
            base.CleanUp();
		}

        public override async Task OnAppearingAsync()
        {
            this.IsLoading = true;
            this.progressDialog.Show();

            var result = await this.clubAppMembers.SingleSignOn("photobook");

            if (result != null)
            {

                // On failure nothing is loaded and the dialog is hidden.
                if (result.WasSuccessful && result.Model != null && WebView != null)
                {
                    // Subscribing before Source is set ensures the first navigation's event
                    // reaches webOnNavigated.
                    WebView.Navigated += webOnNavigated;
                    WebView.Source = new UrlWebViewSource { Url = result.Model.RedirectUrl };
                }
                else
                {
                    this.IsLoading = false;
                    this.progressDialog.Hide();
                }
            }
            else
            {
                // A null sign-on result ends loading the same way a failed one does.
                this.IsLoading = false;
                this.progressDialog.Hide();
            }

             await base.OnAppearingAsync();
        }

		private void webOnNavigated(object sender, WebNavigatedEventArgs e)
		{
            // Every navigation clears IsLoading, but the dialog hides only for a
            // "pointshopv2checkout" URL, so intermediate redirects keep it visible.
            this.IsLoading = false;
			LogService.ConsoleWriteLineDebug(((UrlWebViewSource)e.Source).Url);

            if (e.Source != null && ((UrlWebViewSource)e.Source).Url.Contains("pointshopv2checkout"))
            {
                this.progressDialog.Hide();
				LogService.ConsoleWriteLineDebug("Hide progress dialog");
            }
		}
    }
}
