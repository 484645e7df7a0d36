/*
 * Wraps the settings endpoints of the ClubApp API behind IClubAppSettings, using the injected rest
 * client as the only shared state. Each method builds a request from a query dictionary, a body
 * object or both, awaits one of the client's execute calls and turns the outcome into a Result.
 * That Result holds either the decoded model or the failure's GenericResponse, plus a success
 * flag. Methods are independent and can be called in any order. Methods returning a data model
 * also treat a null model as failure, while those returning bool report a fixed true on success.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Devices;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppSettings:IClubAppSettings
{
    /// <summary>
    /// The only state, set once in the constructor and used by every call.
    /// </summary>
    private readonly IMyRestClient restClient;

    public ClubAppSettings(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }
    
    /// <summary>
    /// Sends a DELETE with no parameters; on success the model is passed through unchecked, so the
    /// Result value can be null.
    /// </summary>
    public async Task<Result<GenericResponse>> DeleteFamilyBackground()
    {
        var outcome = await restClient.ExecuteDeleteAsync<GenericResponse>("ClubApp.ful/api/v1/settings/deletefamilybackground", null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<GenericResponse>(outcome.GenericResponse, false);

        return new Result<GenericResponse>(outcome.Model, true);
    }
    
    /// <summary>
    /// The integer id is turned into a string for the parameter dictionary, and no body is sent.
    /// </summary>
    public async Task<Result<GenericResponse>> LeaveFamily(int familyId)
    {
        var outcome = await restClient.ExecutePatchAsync<GenericResponse>("ClubApp.ful/api/v1/settings/leavefamily", null, new Dictionary<string, string>{{"familyId", familyId.ToString()}}, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<GenericResponse>(outcome.GenericResponse, false);

        return new Result<GenericResponse>(outcome.Model, true);
    }

    /// <summary>
    /// Wraps the image string in a Media body and returns the updated family details the server
    /// sends back.
    /// </summary>
    public async Task<Result<FamilyDetails>> SetFamilyBackground(string backgroundImage)
    {
        var media = new Media
        {
            Image = backgroundImage
        };

        var outcome = await restClient.ExecutePostAsync<FamilyDetails>("ClubApp.ful/api/v1/settings/setfamilybackground", media, null, true, 1);

        // A successful call that yields no model still counts as failure here, so callers always
        // get non-null details on success.
        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<FamilyDetails>(outcome.GenericResponse, false);
        
        return new Result<FamilyDetails>(outcome.Model, true);
    }
    /// <summary>
    /// Posts with neither body nor parameters.
    /// </summary>
    public async Task<Result<GenericResponse>> RemovePregnancy()
    {
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/removepregnancy", null, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<GenericResponse>(outcome.GenericResponse, false);

        return new Result<GenericResponse>(outcome.Model, true);
    }

    /// <summary>
    /// Uses the client's bool variant; the returned value is the constant true on success, not
    /// anything read from the response.
    /// </summary>
    public async Task<Result<bool>> RemoveFamilyProfile(string familyProfileId)
    {
        var outcome = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/settings/removefamilyprofile", null, new Dictionary<string, string>
        {
            { "familyProfileId", familyProfileId },
        }, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Both passwords go in the parameter dictionary rather than in the body.
    /// </summary>
    public async Task<Result<bool>> ChangePassword(string currentPassword, string newPassword)
    {
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/changepassword", null, new Dictionary<string, string>
        {
            { "currentPassword", currentPassword },
            { "newPassword", newPassword },
        }, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);

        // On success, true is returned whatever the response model contains.
        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Mixes both channels: the image goes in a PATCH body, while the names go in the parameter
    /// dictionary.
    /// </summary>
    public async Task<Result<bool>> UpdateAccountDetails(string firstName, string lastName, string media)
    {
        var mediaImage = new Media
        {
            Image = media
        };

        var outcome = await restClient.ExecutePatchAsync<GenericResponse>("ClubApp.ful/api/v1/settings/updateaccountdetails", mediaImage,
            new Dictionary<string, string>
        {
            { "firstName", firstName },
            { "lastName", lastName },
        }, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);
        
        return new Result<bool>(true, true);
    }
    
    /// <summary>
    /// Sends all profile fields in one PATCH body. The optional flags default to false and skinTone
    /// to null, so callers set only what they change.
    /// </summary>
    public async Task<Result<bool>> UpdateFamilyProfile(int familyProfileId, string childName, DateTime childDob, string? media, bool isPregnancy = false, bool removeProfileImage = false, SkinTone? skinTone = null)
    {
        // A null media leaves the body's Media null, rather than sending a Media with a null
        // Image; removing an image is the separate removeProfileImage flag.
        Media? mediaImage = null;
        if (media != null)
        {
            mediaImage = new Media
            {
                Image = media
            };
        }

        var updateFamilyProfile = new UpdateFamilyProfile
        {
            FamilyProfileId = familyProfileId,
            Name = childName,
            BirthDate = childDob,
            Media = mediaImage,
            IsPregnancy = isPregnancy,
            RemoveProfileImage = removeProfileImage,
            SkinTone = skinTone
        };

        var outcome = await restClient.ExecutePatchAsync<GenericResponse>("ClubApp.ful/api/v1/settings/updatefamilyprofile", updateFamilyProfile, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Posts with no body or parameters; it differs from RemoveUserAccount only in the endpoint
    /// path.
    /// </summary>
    public async Task<Result<bool>> InActivateUserAccount()
    {
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/inactivateuseraccount", null, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);

        return new Result<bool>(true, true);
    }

    public async Task<Result<bool>> RemoveUserAccount()
    {
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/removeuseraccount", null, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// The caller's ContactDetails object is sent as the body unchanged.
    /// </summary>
    public async Task<Result<bool>> UpdateContactDetails(ContactDetails contactDetails)
    {
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/updatecontactdetails", contactDetails, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<bool>(outcome.GenericResponse, false);
        
        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Reads use a v2 path here and pass 2 as the last client argument, as the other GETs do, while
    /// writes pass 1.
    /// </summary>
    public async Task<Result<PrivacySettings>> GetPrivacySettings()
    {
        var outcome = await restClient.ExecuteGetAsync<PrivacySettings>("ClubApp.ful/api/v2/settings/getprivacysettings", null, true, 2);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<PrivacySettings>(outcome.GenericResponse, false);
        
        return new Result<PrivacySettings>(outcome.Model, true);
    }
    
    public async Task<Result<NotificationSettings>> GetNotificationSettings()
    {
        var outcome = await restClient.ExecuteGetAsync<NotificationSettings>("ClubApp.ful/api/v1/settings/getnotificationsettings", null, true, 2);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<NotificationSettings>(outcome.GenericResponse, false);
        
        return new Result<NotificationSettings>(outcome.Model, true);
    }

    /// <summary>
    /// Both values are strings, so the caller formats familyId itself, unlike LeaveFamily, which
    /// takes an int.
    /// </summary>
    public async Task<Result<PrivacySettings>> SetReadPrivacySettings(string familyId, string readPrivacy)
    {
        var outcome = await restClient.ExecutePostAsync<PrivacySettings>("ClubApp.ful/api/v2/settings/setreadprivacysettings", null,
            new Dictionary<string, string>
        {
            { "familyId", familyId },
            { "readPrivacy", readPrivacy },
        }, true, 1);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<PrivacySettings>(outcome.GenericResponse, false);
        
        return new Result<PrivacySettings>(outcome.Model, true);
    }

    /// <summary>
    /// Returns the settings as the server sends them back after saving, which may differ from the
    /// object sent.
    /// </summary>
    public async Task<Result<NotificationSettings>> SetNotificationSettings(NotificationSettings notificationSettings)
    {
        var outcome = await restClient.ExecutePostAsync<NotificationSettings>("ClubApp.ful/api/v1/settings/setnotificationsettings", notificationSettings, null, true, 1);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<NotificationSettings>(outcome.GenericResponse, false);
        
        return new Result<NotificationSettings>(outcome.Model, true);
    }

    /// <summary>
    /// Parameters arrive new-first but are mapped by name, so swapping arguments at a call site
    /// would silently reverse the change.
    /// </summary>
    public async Task<Result<GenericResponse>> UpdateEmailDetails(string newEmail, string currentEmail)
    {
        var updateEmailDetails = new UpdateEmailRequest
        {
            CurrentEmail = currentEmail,
            NewEmail = newEmail
        };
        var outcome = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/settings/updateemaildetails", updateEmailDetails, null, true, 1);

        if (!outcome.WasSuccessful)
            return new Result<GenericResponse>(outcome.GenericResponse, false);
        
        // As in DeleteFamilyBackground, the model is not null-checked on success.
        return new Result<GenericResponse>(outcome.Model, true);
    }
    
    /// <summary>
    /// Returns a PrivacySettings model from a v1 path, unlike GetPrivacySettings, which uses v2.
    /// </summary>
    public async Task<Result<PrivacySettings>> GetAllowCommentsAndLikes(string familyId)
    {
        var outcome = await restClient.ExecuteGetAsync<PrivacySettings>("ClubApp.ful/api/v1/settings/getallowcommentsandlikes",
            new Dictionary<string, string>
            {
                { "familyId", familyId }
            }, true, 2);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<PrivacySettings>(outcome.GenericResponse, false);
        
        return new Result<PrivacySettings>(outcome.Model, true);
    }
    
    /// <summary>
    /// The allow flag is passed as a string parameter; the server's updated PrivacySettings is
    /// returned and required to be non-null.
    /// </summary>
    public async Task<Result<PrivacySettings>> SetAllowCommentsAndLikes(string familyId, string allowCommentsAndLikes)
    {
        var outcome = await restClient.ExecutePostAsync<PrivacySettings>("ClubApp.ful/api/v1/settings/setallowcommentsandlikes", null,
            new Dictionary<string, string>
        {
            { "familyId", familyId },
            { "allowCommentsAndLikes", allowCommentsAndLikes }
        }, true, 1);

        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<PrivacySettings>(outcome.GenericResponse, false);
        
        return new Result<PrivacySettings>(outcome.Model, true);
    }
}
