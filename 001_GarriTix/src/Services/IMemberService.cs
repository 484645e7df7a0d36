using GarriTix.Services.ApiService.Models;
using System.Threading.Tasks;

namespace GarriTix.Services
{
    /// <summary>
    /// Handles the member's session, details and stage-dependent navigation.
    /// </summary>
    public interface IMemberService
    {
        /// <summary>
        /// Reload member details
        /// </summary>
        /// <returns></returns>
        Task<bool> ReloadMemberDetails(bool sendMessage = true);
        /// <summary>
        /// Wipes all user data and signs the user out
        /// </summary>
        /// <returns></returns>
        Task WipeAuthenticationAndUserDetails();
        /// <summary>
        /// Logs out the user from the backend
        /// </summary>
        /// <returns></returns>
        Task LogoutCurrentUser();
        
        Task<IsReconsentRequiredResponse> IsReconsentRequiredCheckAsync();
        /// <summary>
        /// Returns false on failure; it navigates to login only when navigateToLoginOnError is
        /// true.
        /// </summary>
        Task<bool> SilentLogin(bool navigateToLoginOnError = false);
        Task<EvriLia.Shared.Helpers.Result<bool>> LastUserActivity();
        Task<bool> AskForLikeOrReview();
        /// <summary>
        /// fromResume marks a call made when the app returns to the foreground.
        /// </summary>
        Task<bool> SilentReloadUserData(bool fromResume);
        /// <summary>
        /// Returns the pregnancy length used for the user's country.
        /// </summary>
        int PregnancyLenghtForCountry();
        Task NavigateOnUserStatus(bool fromResume = false);
        UserDetails GetUserDetails();
        void SetUserDetails(UserDetails userDetails);
        bool ShowDemoFeatures();
    }
}
