/*
 * Chooses the intro image for the photo book intro modal from the signed-in member's country code,
 * and closes the modal on command.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook
{
    public class PhotoBooksIntroViewModel : BaseViewModel
    {
        private IMemberService memberService;
        public string IntroImage { get; set; } = "";

        public PhotoBooksIntroViewModel(IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions, IMemberService memberService)
       : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            this.memberService = memberService;
            // The _se image is the default for any code not matched below.
            IntroImage = "GarriTix.Resources.EmbeddedImages.photobook_intro_se.jpg";
            var userDetails = memberService.GetUserDetails();
            // The code is lower-cased before comparing, so "GL" becomes "gl" and gets the dk image
            // along with "dk" and "fo". The null-forgiving operator assumes user details are
            // present.
            string country = userDetails!.CountryIsoCode.ToLower();
            if (country == "no")
            {
                IntroImage = "GarriTix.Resources.EmbeddedImages.photobook_intro_no.jpg";
            }
            else if (country == "dk" || country == "gl" || country == "fo")
            {
                IntroImage = "GarriTix.Resources.EmbeddedImages.photobook_intro_dk.jpg";
            }
            else if (country == "fi")
            {
                IntroImage = "GarriTix.Resources.EmbeddedImages.photobook_intro_fi.jpg";
            }
        }

        public ICommand CloseIntroCommand => new Command(async () => await CloseIntro());

        private async Task CloseIntro()
        {
            await RemoveModalPageAsync();
        }
    }
}
