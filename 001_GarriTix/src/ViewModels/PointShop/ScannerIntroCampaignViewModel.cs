/*
 * Backs a modal intro screen that exposes one embedded image and a command that closes the screen
 * by removing the modal page.
 */
using System.Windows.Input;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PointShop
{
    public class ScannerIntroCampaignViewModel(
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions
    ) : BaseViewModel(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        public ICommand CloseIntroCommand => new Command(async () => await CloseIntro());

        /// <summary>
        /// A dotted embedded-resource name inside the app assembly, not a file path.
        /// </summary>
        public string IntroImage => "GarriTix.Resources.EmbeddedImages.save_the_bees.png";

        #region Private methods

        private async Task CloseIntro()
        {
            await RemoveModalPageAsync();
        }

        #endregion
    }
}
