/*
 * Declares account and family settings calls. These cover background and family profile edits,
 * pregnancy removal, password, email and contact changes, deactivating or removing the account,
 * and leaving a family. They also read and write notification and privacy settings. Each call
 * returns a Result. Each settings getter and setter pair shares a return type, so a setter's
 * result has the same shape as its getter's.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppSettings
    {
        Task<Result<GenericResponse>> DeleteFamilyBackground();
        Task<Result<FamilyDetails>> SetFamilyBackground(string backgroundImage);
        Task<Result<GenericResponse>> RemovePregnancy();
        /// <summary>
        /// The family profile id is a string here but an int in UpdateFamilyProfile, so callers
        /// must convert between the two.
        /// </summary>
        Task<Result<bool>> RemoveFamilyProfile(string familyProfileId);
        Task<Result<bool>> ChangePassword(string currentPassword, string newPassword);
        Task<Result<bool>> UpdateAccountDetails(string firstName, string lastName, string media);
        /// <summary>
        /// The two flags default to false, so existing calls keep the pregnancy flag off and leave
        /// the profile image in place. A null skin tone is not sent.
        /// </summary>
        Task<Result<bool>> UpdateFamilyProfile(int familyProfileId, string childName, DateTime childDob, string media, bool isPregnancy = false, bool removeProfileImage = false, SkinTone? skinTone = null);
        Task<Result<bool>> InActivateUserAccount();
        Task<Result<bool>> RemoveUserAccount();
        Task<Result<bool>> UpdateContactDetails(ContactDetails contactDetails);
        Task<Result<PrivacySettings>> GetPrivacySettings();
        Task<Result<NotificationSettings>> GetNotificationSettings();
        Task<Result<NotificationSettings>> SetNotificationSettings(NotificationSettings notificationSettings);
        /// <summary>
        /// Privacy values are passed as strings with a string family id, while LeaveFamily takes
        /// the family id as an int.
        /// </summary>
        Task<Result<PrivacySettings>> SetReadPrivacySettings(string familyId, string readPrivacy);
        Task<Result<GenericResponse>> UpdateEmailDetails(string newEmail, string currentEmail);
        Task<Result<GenericResponse>> LeaveFamily(int familyId);
        Task<Result<PrivacySettings>> GetAllowCommentsAndLikes(string familyId);
        Task<Result<PrivacySettings>> SetAllowCommentsAndLikes(string familyId, string allowCommentsAndLikes);
    }
}
