/*
 * Wraps the member endpoints of the club app REST API. Each method sends one request through the
 * injected rest client and returns a Result that holds either the model or the server's
 * GenericResponse with a false flag. LoginUser and IsActivated both pass the returned
 * authentication to the private UpdateToken. UpdateToken stores the access token and its expiry in
 * the settings service and gives the rest client a bearer Authorization header, which later
 * authorized calls depend on. After a successful response, several methods also write the member
 * id, login name or password into settings. Only UpdateToken and GetMemberDetails turn thrown
 * exceptions into a failed Result carrying the exception message.
 */
using System.Globalization;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppMembers : IClubAppMembers
{
    private readonly ISettingsService settingsService;
    private readonly IMyRestClient restClient;

    public ClubAppMembers(ISettingsService settingsService, IMyRestClient restClient)
    {
        this.settingsService = settingsService;
        this.restClient = restClient;
    }

    /// <summary>
    /// Within this class only GetMemberDetails writes this, with local time after a successful
    /// load; until then it holds the default DateTime value.
    /// </summary>
    public DateTime ApiReloadDateTime { get; set; }

    /// <summary>
    /// On failure the result is rebuilt from the GenericResponse alone; on success the rest
    /// client's result is returned unchanged.
    /// </summary>
    public async Task<Result<StampCardDetails>> GetMemberStampcardDetails()
    {
        var result = await restClient.ExecuteGetAsync<StampCardDetails>("ClubApp.ful/api/v1/members/GetMemberStampcardDetails");

        if (!result.WasSuccessful)
        {
            return new Result<StampCardDetails>(result.GenericResponse, false);
        }

        return result;
    }
    
    /// <summary>
    /// A successful call yields a Result holding true built here; a failed one carries the server's
    /// GenericResponse.
    /// </summary>
    public async Task<Result<bool>> GetUserActivity()
    {
        var result = await restClient.ExecuteGetAsync<bool>("ClubApp.ful/api/v1/getuseractivity");

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        return new Result<bool>(true, true);
    }

    public async Task<Result<bool>> ForgotPassword(string email)
    {
        var forgotRequest = new ForgotPasswordRequest
        {
            Email = email
        };

        var result = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/members/forgotpassword", forgotRequest);

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        return new Result<bool>(true, true);
    }
    /// <summary>
    /// Every check runs before anything is stored: a failed or empty response, a zero GbwUserId and
    /// an inactive account each return early. Only then is the token installed, and the member id
    /// is saved after that.
    /// </summary>
    public async Task<Result<UserDetails>> LoginUser(string email, string password)
    {
        var loginRequest = new LoginRequest
        {
            Email = email,
            Password = password
        };

        // The login request goes out without the authorization header; the token that comes back
        // is what UpdateToken installs.
        var result = await restClient.ExecutePostAsync<LoginResponse>("ClubApp.ful/api/v1/members/login", loginRequest, shouldIncludeAuthorizationHeader: false);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails>(result.GenericResponse, false);
        }

        // A zero id is treated as a server error, so no token or member id from this response is
        // kept.
        if (result.Model.UserDetails.GbwUserId == 0)
        {
            return new Result<UserDetails>("Error on server side GbwUserId has value 0");
        }

        // An inactive account gets the localized message rather than the server response, again
        // before any token is stored.
        if (result.Model.UserDetails.IsAccountInactivated)
        {
            return new Result<UserDetails>(AppResources.Account_Is_inactive_Go_To_brivano_Web_To_Activate);
        }

        var tokenResult = await UpdateToken(result.Model.Authentication);

        if (!tokenResult.WasSuccessful)
        {
            return new Result<UserDetails>(tokenResult.ErrorMessage);
        }

        // This runs only after the token step succeeds, so a failed token update leaves the
        // previous CurrentGbwUserId in place.
        settingsService.CurrentGbwUserId = result.Model.UserDetails.GbwUserId;
        
        return new Result<UserDetails>(result.Model.UserDetails, true);
    }

    /// <summary>
    /// Shared by LoginUser and IsActivated to install a new session token in settings and in the
    /// rest client's headers.
    /// </summary>
    private async Task<Result<bool>> UpdateToken(Authentication authentication)
    {
        try
        {
            // The token is saved before the expiry is parsed, so if parsing throws, the new token
            // stays in settings while AuthAccessTokenExpire keeps its earlier value.
            settingsService.AuthAccessToken = authentication.Logintoken;
            // Keeps only the first 19 characters and swaps the T separator for a space before an
            // exact parse in the invariant culture. Any fractional seconds or zone suffix after
            // the seconds are dropped, and no offset is applied.
            settingsService.AuthAccessTokenExpire = DateTime.ParseExact(authentication.LogintokenExpiration.Substring(0,19).Replace("T"," "),"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            var headers = new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + authentication.Logintoken }
            };

            // The rest client's own Result is passed back unchanged, so its failure message
            // reaches the caller.
            return await restClient.UpdateToken(headers);
        }
        catch (Exception e)
        {
            // Catches a null authentication, an expiry shorter than 19 characters (Substring
            // throws) and a text that doesn't match the format (ParseExact throws), returning each
            // as a failed Result with the exception message.
            return new Result<bool>(e.Message);
        }

    }

    /// <summary>
    /// A successful registration stores the new member id along with the email and password from
    /// the request in settings.
    /// </summary>
    public async Task<Result<UserDetails?>> Register(RegisterRequest registerRequest)
    {
        // This call goes out without the authorization header, as it runs before any login token
        // exists.
        var result = await restClient.ExecutePostAsync<UserDetails>("ClubApp.ful/api/v1/members/register", registerRequest, shouldIncludeAuthorizationHeader: false);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails?>(result.GenericResponse, false);
        }

        settingsService.CurrentGbwUserId = result.Model.GbwUserId;
        settingsService.LoginUserName = registerRequest.Email;
        settingsService.LoginUserPassword = registerRequest.Password;

        return new Result<UserDetails?>(result.Model, true);
    }

    /// <summary>
    /// Sends the extra profile data as a PATCH and refreshes the stored member id from the returned
    /// details.
    /// </summary>
    public async Task<Result<UserDetails?>> RegisterAdditionalInfo(AdditionalInfoRequest registerRequest)
    {
        var result = await restClient.ExecutePatchAsync<UserDetails>("ClubApp.ful/api/v1/members/RegisterAdditionalInfo", registerRequest);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails?>(result.GenericResponse, false);
        }

        settingsService.CurrentGbwUserId = result.Model.GbwUserId;

        return new Result<UserDetails?>(result.Model, true);
    }

    public async Task<Result<IsReconsentRequiredResponse?>> IsReconsentRequired()
    {
        var result = await restClient.ExecuteGetAsync<IsReconsentRequiredResponse>("ClubApp.ful/api/v1/members/isreconsentrequired");

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<IsReconsentRequiredResponse>(result.GenericResponse, false);
        }

        return new Result<IsReconsentRequiredResponse>(result.Model, true);
    }
    
    /// <summary>
    /// Calls the same single sign on endpoint as the other overload, but identifies the target by
    /// photobook and page ids instead of a link name.
    /// </summary>
    public async Task<Result<SingleSignOnResponse?>> SingleSignOn(string pageName,long photobookId,long photobookPageId)
    {
        var queryString = new Dictionary<string, string>
        {
            { "pageName", pageName },
            { "photobookId", photobookId.ToString() },
            { "photobookPageId", photobookPageId.ToString() }
        };
        
        var result = await restClient.ExecuteGetAsync<SingleSignOnResponse>("ClubApp.ful/api/v1/members/singlesignon", queryString);
        
        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<SingleSignOnResponse>(result.GenericResponse, false);
        }
        
        return new Result<SingleSignOnResponse>(result.Model, true);
    }

    /// <summary>
    /// Clears the stored tokens first, then installs the token returned with the activation answer.
    /// Unlike LoginUser, it neither checks for a zero id or an inactive account nor writes
    /// CurrentGbwUserId.
    /// </summary>
    public async Task<Result<UserDetails?>> IsActivated(UserDetails userDetails)
    {
        restClient.RemoveTokens();

        var queryString = new Dictionary<string, string>
        {
            { "gbwUserId", userDetails.GbwUserId.ToString() }
        };

        // The request has no body; the member id travels in the query string, and false is passed
        // as the fourth argument.
        var result = await restClient.ExecutePostAsync<LoginResponse>("ClubApp.ful/api/v1/members/isactivated", null, queryString, false);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails>(result.GenericResponse, false);
        }

        var tokenResult = await UpdateToken(result.Model.Authentication);

        if (!tokenResult.WasSuccessful)
        {
            return new Result<UserDetails>(tokenResult.ErrorMessage);
        }

        return new Result<UserDetails>(result.Model.UserDetails, true);
    }

    /// <summary>
    /// A successful call yields a Result holding true built here.
    /// </summary>
    public async Task<Result<bool>> VerifyChildren(List<AddChildRequest> childs)
    {
        var result = await restClient.ExecutePatchAsync<bool>("ClubApp.ful/api/v1/members/verifychildren", childs);

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Sends the same child list shape as VerifyChildren but returns the member details from the
    /// server.
    /// </summary>
    public async Task<Result<UserDetails?>> CompleteRegister(List<AddChildRequest> childs)
    {
        var result = await restClient.ExecutePatchAsync<UserDetails>("ClubApp.ful/api/v1/members/completeregister", childs);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails?>(result.GenericResponse, false);
        }

        return new Result<UserDetails?>(result.Model, true);
    }

    /// <summary>
    /// Both ids go in the query string with no body, and the server replies with the updated member
    /// details.
    /// </summary>
    public async Task<Result<UserDetails?>> CancelInvite(int inviteId, int inviteType)
    {
        var queryString = new Dictionary<string, string>
        {
            {"inviteId", inviteId.ToString()},
            {"inviteType", inviteType.ToString()}
        };

        var result = await restClient.ExecutePostAsync<UserDetails>("ClubApp.ful/api/v1/members/cancelinvite", null, queryString);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails?>(result.GenericResponse, false);
        }

        return new Result<UserDetails?>(result.Model, true);
    }

    public async Task<Result<bool>> Invite(InviteRequest invite)
    {
        var result = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/members/invite", invite);

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }
        
        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Reloads the member profile, refreshes the stored member id and stamps ApiReloadDateTime. Any
    /// exception becomes a failed Result with its message.
    /// </summary>
    public async Task<Result<UserDetails?>> GetMemberDetails()
    {
        try
        {
            var result = await restClient.ExecuteGetAsync<UserDetails>("ClubApp.ful/api/v1/members/getmemberdetails/");

            if (!result.WasSuccessful || result.Model == null)
            {
                return new Result<UserDetails>(result.GenericResponse, false);
            }

            // A zero id counts as a server error, so neither the stored id nor the reload time is
            // changed.
            if (result.Model.GbwUserId == 0)
            {
                return new Result<UserDetails>("Error on server side GbwUserId has value 0");
            }

            settingsService.CurrentGbwUserId = result.Model.GbwUserId;

            ApiReloadDateTime = DateTime.Now;

            return new Result<UserDetails?>(result.Model, true);
        }
        catch (Exception ex)
        {
            return new Result<UserDetails?>(ex.Message);
        }
    }

    /// <summary>
    /// Runs only after the server accepts the children.
    /// </summary>
    public async Task<Result<UserDetails?>> AddChildren(List<AddChildRequest> childs)
    {
        var result = await restClient.ExecutePatchAsync<UserDetails>("ClubApp.ful/api/v1/members/addchildren", childs);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<UserDetails?>(result.GenericResponse, false);
        }

        // If any added child is flagged as a pregnancy, the story feed flag is reset to false so
        // the convert option can show again.
        if (childs.Any(x => x.IsPregnancy))
        {
            settingsService.HideConvertPregnancyInStoryFeed = false;
        }

        return new Result<UserDetails?>(result.Model, true);
    }

    /// <summary>
    /// Both addresses go in the query string with no body. The stored login name switches to the
    /// new address only after the server confirms.
    /// </summary>
    public async Task<Result<bool>> RegistrationChangeEmail(string currentEmail, string newEmail)
    {
        var queryStrings = new Dictionary<string, string>
        {
            {"currentEmail", currentEmail},
            {"newEmail", newEmail}
        };

        var result = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/members/RegistrationChangeEmail", null, queryStrings);

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        settingsService.LoginUserName = newEmail;
        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Returns the server's gamification model on success; an empty body counts as failure.
    /// </summary>
    public async Task<Result<GamificationResponse?>> Gamification(GamificationRequest gamificationRequest)
    {
        var result = await restClient.ExecutePostAsync<GamificationResponse>("ClubApp.ful/api/v1/members/Gamification", gamificationRequest);

        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<GamificationResponse>(result.GenericResponse, false);
        }

        return new Result<GamificationResponse>(result.Model, true);
    }
    /// <summary>
    /// Calls the same endpoint as the photobook overload, sending a link name under the query key
    /// link.
    /// </summary>
    public async Task<Result<SingleSignOnResponse?>> SingleSignOn(string pageName, string linkName)
    {
        var queryString = new Dictionary<string, string>
        {
            { "pageName", pageName },
            { "link", linkName }
        };
        
        var result = await restClient.ExecuteGetAsync<SingleSignOnResponse>("ClubApp.ful/api/v1/members/singlesignon", queryString);
        
        if (!result.WasSuccessful || result.Model == null)
        {
            return new Result<SingleSignOnResponse>(result.GenericResponse, false);
        }
        
        return new Result<SingleSignOnResponse>(result.Model, true);
    }
}
