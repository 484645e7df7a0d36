using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Services.ApiService.Models;
using System;

namespace GarriTix.Services
{
    /// <summary>
    /// Persisted user settings and session values.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Identifier of the signed-in user.
        /// </summary>
        int CurrentGbwUserId { get; set; }

        string AuthAccessToken { get; set; }

        /// <summary>
        /// Expiry time of AuthAccessToken; the token is only valid before this time.
        /// </summary>
        DateTime AuthAccessTokenExpire { get; set; }

        /// <summary>
        /// Contraction items stored as a serialised string.
        /// </summary>
        string SavedContractionItems { get; set; }

        bool ShowWeightHeightIntro { get; set; }

        bool ShowPhotoBookIntro { get; set; }

        /// <summary>
        /// Use metric or imperial system. true = metric (cm/kg), false = imperial (inch/america)
        /// </summary>
        bool UseMetricSystem { get; set; }

        /// <summary>
        /// Set together with SetCurrentCultureOnAllThreads so that formatting follows the country.
        /// </summary>
        CountryEnum UserCountry { get; set; }

        /// <summary>
        /// Tracks which one-time message has already been shown.
        /// </summary>
        int OneTimeMessageNumber { get; set; }

        string LoginUserName { get; set; }
        string LoginUserPassword { get; set; }

        /// <summary>
        /// Saved filter request, always true if filter is applied
        /// </summary>
        string SavedFilterRequest { get; set; }

        /// <summary>
        /// If the filter is applied, Then the filter must be saved
        /// </summary>
        bool IsFilterApplied { get; set; }

        /// <summary>
        /// Double check on if the filter are confirmed applied,
        /// The filters need to be reloaded in some cases
        /// </summary>
        FilterRequest FilterRequest { get; set; }

        /// <summary>
        /// Hack for recountries that has whole country get visibility at first load
        /// </summary>
        bool IsFilterDataAvailable { get; set; }

        bool ShowChecklistsIntro { get; set; }

        /// <summary>
        /// Used together with AppOpenedCount to decide when to ask for a rating.
        /// </summary>
        DateTime LastTimeAskedForRating { get; set; }

        int AppOpenedCount { get; set; }

        bool AllowAskForRating { get; set; }

        bool HideConvertPregnancyInStoryFeed { get; set; }

        bool DisplayAppRating { get; set; }

        bool LikesTheApp { get; set; }

        bool ShowScannerIntro { get; set; }

        bool ShowScannerCampaignIntro { get; set; }

        /// <summary>
        /// Records whether the diaper game's points have been awarded, so they are awarded only
        /// once.
        /// </summary>
        bool HasGotten100PointsFromDiaperGame { get; set; }

        /// <summary>
        /// Child IDs stored in a single string.
        /// </summary>
        string ChildIdsThatHaveClosedSkinSelectionPopup { get; set; }

        /// <summary>
        /// Applies the country's culture to every thread, so dates and numbers format the same way
        /// on all of them.
        /// </summary>
        void SetCurrentCultureOnAllThreads(CountryEnum country);
    }
}
