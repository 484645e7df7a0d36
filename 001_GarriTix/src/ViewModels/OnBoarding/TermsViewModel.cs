/*
 * Shows a block of HTML text passed through navigation, prefixed with a stylesheet built in the
 * constructor that loads the app's fonts. Details starts with placeholder markup.
 * ApplyQueryAttributes then replaces it with the stylesheet plus the passed HtmlData text, strips
 * target="_blank" attributes and clears IsRefreshing.
 */
using System.Collections;
using GarriTix.Models.Local;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding
{
    public class TermsViewModel : BaseViewModel
    {
        private string _cssString = string.Empty;
        private string _details = "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><head><style>html,body { margin:0; padding:0; } body,p,h1,h2 { font-family: Arial; color: #ffffff;}</style></head>This is an initial text needed for view to render properly";
        private string _pageTitle = string.Empty;

        public TermsViewModel(
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            SetupCss();
            ShowNavbarBackButton = true;
            IsRefreshing = true;
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }

        private void SetupCss()
        {
            var p = DeviceInfo.Platform == DevicePlatform.Android ? "file:///android_asset/" : "";
            _cssString = "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><head><style type=\"text/css\">"
                + "@font-face { font-family: 'Outfit Regular';src: local('FontFamily'), url('"+p+"outfitregular.ttf');} @font-face { font-family: 'Outfit Semibold';src: local('FontFamily'), url('"+p+"outfitsemibold.ttf');}"
                + " html,body { margin:10; padding:0; font-size: 18px; line-height: 27px;} body,p{ font-family: 'Outfit Regular'; color: 1A1A1A;} h1,h2 { font-family: 'Outfit Semibold'; color: 1A1A1A;} a { color: 1A1A1A;}"
                + " p,li {font-size: 18px; line-height: 27px; margin-top:0px;} p.ingress {font-size: 24px; line-height: 32px;} h2 {font-size: 21; line-height: 27px; padding:0px; margin:0px;}</style></head>";

        }

        public override void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (0 < query.Count)
            {
                // A non-empty query must contain "HtmlData" of type HtmlData, or the cast throws.
                var data = (HtmlData)query["HtmlData"];
                var htmlString = _cssString + data.HtmlText;
                // Only the exact double-quoted form is removed; target='_blank' or other spacing
                // is left in place.
                Details = htmlString.Replace("target=\"_blank\"","");
                // IsRefreshing is set in the constructor and cleared only here, so it stays on if
                // no query arrives.
                IsRefreshing = false;
                base.ApplyQueryAttributes(query);
            }
        }
    }
}
