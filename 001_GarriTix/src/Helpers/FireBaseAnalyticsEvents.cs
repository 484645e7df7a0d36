/*
 * Gathers the fixed strings used for analytics logging, grouped by app area. A name starting with
 * Event names an event, Param names a parameter key, and Value names one value such a key can
 * take. The file also has one helper that adds fixed UTM campaign parameters to a URL. Every field
 * is const, so each call site has the string compiled in and only picks up an edited value when it
 * is rebuilt. The three campaign strings are private and leave the class only through
 * AppendUtmParams.
 */
namespace GarriTix.Helpers
{
    public static class FireBaseAnalyticsEvents
    {
        //
        // external links analytics
        //  
        public const string EventGoToExternalBrowser = "GoToExternalBrowser";
        /// <summary>
        /// Parameter key for the external-browser event; the five Value strings that follow name
        /// its possible targets, one per web section.
        /// </summary>
        public const string ParamTargetName = "TargetName";
        public const string ValueForumWeb = "ForumWeb";
        public const string ValuePointShopWeb = "PointShopWeb";
        public const string ValuePhotoBookWeb = "PhotoBookWeb";
        public const string ValueProductInfoWeb = "ProductInfoWeb";
        public const string ValuePodcastWeb = "PodcastWeb";

        //
        // Registration and login analytics
        //
        public const string EventRegisterAndLogin = "RegisterAndLogin";
        /// <summary>
        /// Key for the registration and login event; the step names below, including the
        /// server-error variants, are its values, so one event name covers the whole flow and the
        /// value tells the steps apart.
        /// </summary>
        public const string ParamActionName = "ActionName";
        public const string ValueStartRegistration = "StartRegistration";
        public const string ValueTryCreatedAccount = "TryCreatedAccount";
        public const string ValueCreatedAccount = "CreatedAccount";
        public const string ValueCreatedAccountServerError = "CreatedAccountServerError";
        public const string ValueManualFirstLastName = "ManualFirstLastName";
        public const string ValueConfirmedEmail = "ConfirmedEmail";
        public const string ValueAddPregnancy = "AddPregnancy";
        public const string ValueAddChild = "AddChild";
        public const string ValueInvitePartner = "InvitePartner";
        public const string ValueInvitePartnerServerError = "InvitePartnerServerError";
        public const string ValueCompleteRegistration = "CompleateRegistration";
        public const string ValueCompleteRegistrationServerError = "CompleateRegistrationServerError";
        public const string ValueLoggedIn = "LoggedIn";
        public const string ValueResetPasswordRequest = "ResetPasswordRequest";
        public const string RegisterAdditionalInfo = "RegisterAdditionalInfo";
        public const string RegisterAdditionalInfoServerError = "RegisterAdditionalInfoServerError";

        //
        // Story page analytics
        //
        public const string EventStoryFilter = "StoryFilter";
        /// <summary>
        /// Four separate parameter keys, one for each kind of filter the story filter event can
        /// record.
        /// </summary>
        public const string ParamApplyFilterDate = "ApplyFilterDate";
        public const string ParamApplyFilterSnackable = "ApplyFilterSnackable";
        public const string ParamApplyFilterTags = "ApplyFilterTags";
        public const string ParamApplyFilterUser = "ApplyFilterUser";

        /// <summary>
        /// Reading a story article and reading a stage article are kept as two event names rather
        /// than one event with a parameter.
        /// </summary>
        public const string EventStoryArticleRead = "StoryArticleRead"; //Actions / time
        public const string EventStageArticleRead = "StageArticleRead"; //Actions / time

        //
        //Article analytics
        //
        public const string EventStageSharePicture = "StageSharePicture";                   //Actions
        public const string EventArticleShare = "ArticleShare";                             //Actions
        public const string EventArticleShowRelated = "ArticleShowRelated";                 //Action
        public const string EventStageCurrentWeekSharePicture = "StageCurrentWeekSharePicture";
        /// <summary>
        /// Two parameter keys belong to the current-week share event: this one takes NormalShare,
        /// InstagramShare or SaveToDisk, and the key after SaveToDisk takes BlackAndWhite, Color or
        /// Local.
        /// </summary>
        public const string ParamStageCurrentWeekSharePictureAction = "SharePictureAction";
        public const string ValueStageCurrentWeekPictureNormalShare = "NormalShare";
        public const string ValueStageCurrentWeekPictureInstagramShare = "InstagramShare";
        public const string ValueStageCurrentWeekPictureSaveToDisk = "SaveToDisk";
        public const string ParamStageCurrentWeekSharePictureType = "SharePictureType";
        public const string ValueStageCurrentWeekPictureBw = "BlackAndWhite";
        public const string ValueStageCurrentWeekPictureColor = "Color";
        public const string ValueStageCurrentWeekPictureLocal = "Local";
        /// <summary>
        /// Parameter key for an article's name, declared among the article constants rather than
        /// next to one particular event.
        /// </summary>
        public const string ParamArticleName = "ArticleName";
        public const string EventStageRangeViewed = "StageRangeViewed";
        /// <summary>
        /// RangeNr and ChildType are the keys listed for the stage-range-viewed event directly
        /// above.
        /// </summary>
        public const string ParamRangeNr = "RangeNr";
        public const string ParamRangeChildType = "ChildType";

        //Campaign VS

        public const string EvenStoryShowVideoCampaign = "StoryShowVideoCampaign";
        /// <summary>
        /// Key for the video campaign event declared just above.
        /// </summary>
        public const string ParamVideoName = "VideoName";

        //
        // Create post page
        //
        public const string EventStoryCreatePostButtonClicked = "StoryCreatePostButtonClicked";             //Action
        public const string EventStoryCreatePost = "StoryCreatePost";                                       //Action
        public const string EventStoryUpdatePost = "StoryUpdatePost";                                       //Action
        /// <summary>
        /// TagFamilyMember and AddMedia are keys for the create and update post events, and the Yes
        /// and No values that follow are the answers they take.
        /// </summary>
        public const string ParamTagFamilyMember = "TagFamilyMember";
        public const string ParamAddMedia = "AddMedia";
        public const string ValueYes = "Yes";
        public const string ValueNo = "No";

        //
        // Story like and comments
        //
        public const string EventStoryLikePost = "StoryLikePost";
        /// <summary>
        /// The like event reuses the Yes and No values from the post section under this key.
        /// </summary>
        public const string ParamYesNo = "YesNo";

        //
        // Save registration analytics
        //
        public const string EventPointShopRegistration = "PointShopRegistration";                            //Action
        public const string EventPointShopRegistrationError = "PointShopRegistrationError";                  //Action
        /// <summary>
        /// InputType takes ScanInput or ManualInput; the other keys in this group hold the details
        /// of a point-shop registration or of its error.
        /// </summary>
        public const string ParamInputType = "InputType";
        public const string ParamCode = "Code";
        public const string ParamCampaignCodes = "CampaignCodes";
        public const string ParamMaterialId = "MaterialId";
        public const string ParamProductName = "ProductName";
        public const string ValueScanInput = "ScanInput";
        public const string ValueManualInput = "ManualInput";

        //
        // Photobook analytics
        //
        public const string EventPhotoBookOrderClick = "PhotoBookOrderClick";                                //Action
        public const string EventPhotoBookOrderUploadError = "PhotoBookOrderUploadError";                    //Action
        public const string EventPhotoBookGeneratePdfError = "PhotoBookGeneratePdfError";                    //Action
        public const string EventPhotoBookDuplicateBook = "DublicatePhotoBook";                              //Action

        /// <summary>
        /// A single photo-book event with four timing keys, unlike the separate action events just
        /// above it.
        /// </summary>
        public const string EventPhotoBook = "PhotoBook";
        public const string ParamPhotoBookPreviewGeneratePdfTime = "PreviewGeneratePdfTime";                //Value
        public const string ParamPhotoBookOrderGeneratePdfTime = "OrderGeneratePdfTime";                    // Value
        public const string ParamPhotoBookOrderUploadCoverPdfTime = "OrderUploadCoverPdf";                  //Value 
        public const string ParamPhotoBookOrderUploadPagesPdfTime = "OrderUploadPagesPdf";                  //Value

        //
        // Cover image family analytics
        //
        public const string EventFamilyRemoveCoverImage = "FamilyRemoveConverImage";                        //Action
        public const string EventFamilyAddCoverImage = "FamilyAddConverImage";                              //Action
        public const string EventFamilyUpdateCoverImage = "FamilyUpdateConverImage";                        //Action
        /// <summary>
        /// Key shared by the three cover-image events, taking ValueFromLibrary or ValueTakePhoto.
        /// </summary>
        public const string ParamImageSourceType = "ImageSourceType";
        public const string ValueFromLibrary = "FromLibary";
        public const string ValueTakePhoto = "TakePhoto";

        //
        // Your profile analytics
        //
        public const string EventYourProfileAddPartner = "YourProfileAddParner";                            //Action
        public const string EventYourProfileAddProfileImage = "YourProfileAddProfileImage";                 //Action
        public const string EventYourProfileUpdateProfileImage = "YourProfileUpdateProfileImage";           //Action
        public const string EventYourProfileDeleteProfile = "YourProfileDeleteProfile";                     //Action
        public const string EventYourProfileUpdatePregnancy = "YourProfileUpdatePregnancy";                 //Action
        public const string EventYourProfileAddPregnancy = "YourProfileAddPregnancy";                       //Action
        public const string EventYourProfileRemovePregnancy = "YourProfileRemovePregnancy";                 //Action
        public const string EventChildProfileRemoveProfile = "ChildProfileRemoveProfile";                   //Action

        public const string EventYourProfileAddChild = "YourProfileAddChild";                               //Action
        public const string EventYourProfileUpdateChild = "YourProfileUpdateChild";                         //Action

        public const string EventYourProfilePregnancyAddProfileImage = "YourProfilePregnancyAddProfileImage";           //Action
        public const string EventYourProfilePregnancyUpdateProfileImage = "YourProfilePregnancyUpdateProfileImage";     //Action

        public const string EventYourProfileChildAddProfileImage = "YourProfileChildAddProfileImage";       //Action
        public const string EventYourProfileChildUpdateProfileImage = "YourProfileChildUpdateProfileImage"; //Action


        //
        // Friends and followers analytics
        //
        public const string EventFriendsFollowersInviteFriend = "FollowersInviteFriend";                           //Action

        //
        // Analytics for Settings Page
        //
        public const string EventSelectedMarket = "SelectedMarket";
        /// <summary>
        /// Key for the selected-market event; its value is the market chosen on the settings page.
        /// </summary>
        public const string ParamSelectedMarketName = "Market";

        //
        // Weight and height analytics
        //
        public const string EventWeightAndHeightAddMeasurement = "WeightAndHeightAddMeasurement";
        public const string EventWeightAndHeightUpdateMeasurement = "WeightAndHeightUpdateMeasurement";
        public const string EventWeightAndHeightRemoveMeasurement = "WeightAndHeightRemoveMeasurement";

        //
        // App ratings
        //
        public const string EventAppRatings = "AppRatings";
        /// <summary>
        /// Key for the app-ratings event; the four constants below are its values even though they
        /// carry a ParamValue prefix.
        /// </summary>
        public const string ParamRatingAction = "RatingAction";
        public const string ParamValueThumbsUp = "ThumbsUp";
        public const string ParamValueThumbsDown = "ThumbsDown";
        public const string ParamValueLeaveRating = "LeaveRating";
        public const string ParamValueLeaveFeedback = "LeaveFeedback";

        //
        // Campaign
        //
        private const string CampaignName = "brivano%20digital%20services";
        /// <summary>
        /// The campaign strings are already percent-encoded, so AppendUtmParams inserts them as
        /// they are without escaping them again.
        /// </summary>
        private const string CampaignSource = "brivano%20club";
        private const string CampaignMedium = "app";

        /// <summary>
        /// Two offers-benefits events, then two keys naming which link was clicked, then a separate
        /// podcast-on-web event.
        /// </summary>
        public const string EventOffersBenefits = "OffersBenefits";
        public const string EventOffersBenefitsViewOverview = "OffersBenefitsViewOverview";
        public const string ParamOffersBenefitsReadMoreName = "ReadMoreCliced";
        public const string ParamOffersBenefitsNameGoToOfferUrlClicked = "GoToOfferUrlClicked";
        public const string EventGoToPodcastOnWeb = "GoToPodcastOnWeb";

        public const string Notification = "Notification";
        public const string NotificationIsEnabledOnDevice = "NotificationIsEnabledOnDevice";


        /// <summary>
        /// Returns baseUrl with utm_source, utm_medium, utm_campaign and utm_content appended in
        /// that order, the last taken from viewModelName as given, with no escaping. baseUrl must
        /// not be null, because Contains is called on it directly.
        /// </summary>
        public static string AppendUtmParams(string baseUrl, string viewModelName)
        {
            // Check if the base URL already has query parameters
            var updatedBaseUrl = baseUrl;

            // A question mark anywhere counts as an existing query. For example "page?id=1" with
            // viewModelName "Home" gains "&utm_source=…&utm_content=Home", while "page" gains the
            // same list starting with '?'.
            if (baseUrl.Contains("?"))
            {
                // Calling this twice on the same URL adds a second set of the four parameters,
                // since nothing checks for ones already present.
                updatedBaseUrl = updatedBaseUrl + "&utm_source=" + CampaignSource + "&utm_medium=" + CampaignMedium + "&utm_campaign=" + CampaignName + "&utm_content=" + viewModelName;
            }
            else
            {
                // If no query parameters exist, start with "?"
                updatedBaseUrl = updatedBaseUrl + "?utm_source=" + CampaignSource + "&utm_medium=" + CampaignMedium + "&utm_campaign=" + CampaignName + "&utm_content=" + viewModelName;
            }

            return updatedBaseUrl;
        }

    }
}
