/*
 * Wraps the notification endpoints of the club app REST API through the injected rest client,
 * returning each outcome as a Result. The list, count and mark-as-read calls cover the
 * notification feed. The four family calls accept or deny an invite or a request by its id, sent
 * in the query string with no body. The family and count calls catch exceptions and return their
 * message as a failed Result. The other calls let exceptions from the rest client propagate.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppNotification : IClubAppNotification
{
    private readonly IMyRestClient restClient;

    public ClubAppNotification(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }

    /// <summary>
    /// Page and page size go to the server as query strings unchecked, so zero or negative values
    /// are passed through as is.
    /// </summary>
    public async Task<Result<NotificationResponse?>> GetNotifications(int page, int pageSize)
    {
        var queryStrings = new Dictionary<string, string>
        {
            {"page", page.ToString()},
            {"pageSize", pageSize.ToString()}
        };

        var result = await restClient.ExecuteGetAsync<NotificationResponse>("ClubApp.ful/api/v1/notification/getnotifications", queryStrings);

        // An empty body counts as failure even when the call itself succeeded.
        if (!result.WasSuccessful || result.Model is null)
        {
            return new Result<NotificationResponse?>(result.GenericResponse, false);
        }

        return new Result<NotificationResponse?>(result.Model, true);
    }

    public async Task<Result<bool>> MarkAllNotificationsAsRead()
    {
        // The rest client's bool post is sent with no body or query; a successful call yields a
        // Result holding true built here.
        var result = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/notification/markallnotificationsasread");

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        return new Result<bool>(true, true);
    }
    /// <summary>
    /// Unlike the mark-all call, the notification ids are sent as the JSON body of the post.
    /// </summary>
    public async Task<Result<bool>> MarkNotificationsAsRead(List<int> notifications)
    {
        var result = await restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/notification/marknotificationsasread", notifications);

        if (!result.WasSuccessful)
        {
            return new Result<bool>(result.GenericResponse, false);
        }

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Shares its shape with ApproveFamilyRequest, DenyFamilyInvite and DenyFamilyRequest. Only the
    /// endpoint and the query key differ, between familyInviteId and familyRequestId.
    /// </summary>
    public async Task<Result<FamilyRequestResponse?>> ApproveFamilyInvite(string familyInviteId)
    {
        try
        {
            var queryStrings = new Dictionary<string, string>
            {
                {"familyInviteId", familyInviteId}
            };

            var result = await restClient.ExecutePostAsync<FamilyRequestResponse>("ClubApp.ful/api/v1/notification/acceptfamilyinvite", null, queryStrings);

            if (!result.WasSuccessful || result.Model is null)
            {
                return new Result<FamilyRequestResponse?>(result.GenericResponse, false);
            }

            return new Result<FamilyRequestResponse?>(result.Model, true);
        }
        catch (Exception ex)
        {
            return new Result<FamilyRequestResponse?>(ex.Message);
        }
    }
    public async Task<Result<FamilyRequestResponse?>> ApproveFamilyRequest(string familyRequestId)
    {
        try
        {
            var queryStrings = new Dictionary<string, string>
            {
                {"familyRequestId", familyRequestId}
            };

            var result = await restClient.ExecutePostAsync<FamilyRequestResponse>("ClubApp.ful/api/v1/notification/acceptfamilyrequest", null, queryStrings);

            if (!result.WasSuccessful || result.Model is null)
            {
                return new Result<FamilyRequestResponse?>(result.GenericResponse, false);
            }

            return new Result<FamilyRequestResponse?>(result.Model, true);
        }
        catch (Exception ex)
        {
            return new Result<FamilyRequestResponse?>(ex.Message);
        }
    }
    public async Task<Result<FamilyRequestResponse?>> DenyFamilyInvite(string familyInviteId)
    {
        try
        {
            var queryStrings = new Dictionary<string, string>
            {
                {"familyInviteId", familyInviteId}
            };

            var result = await restClient.ExecutePostAsync<FamilyRequestResponse>("ClubApp.ful/api/v1/notification/denyfamilyinvite", null, queryStrings);

            if (!result.WasSuccessful || result.Model is null)
            {
                return new Result<FamilyRequestResponse?>(result.GenericResponse, false);
            }

            return new Result<FamilyRequestResponse?>(result.Model, true);
        }
        catch (Exception ex)
        {
            return new Result<FamilyRequestResponse?>(ex.Message);
        }
    }
    public async Task<Result<FamilyRequestResponse?>> DenyFamilyRequest(string familyRequestId)
    {
        try
        {
            var queryStrings = new Dictionary<string, string>
            {
                {"familyRequestId", familyRequestId}
            };

            var result = await restClient.ExecutePostAsync<FamilyRequestResponse>("ClubApp.ful/api/v1/notification/denyfamilyrequest", null, queryStrings);

            if (!result.WasSuccessful || result.Model is null)
            {
                return new Result<FamilyRequestResponse?>(result.GenericResponse, false);
            }

            return new Result<FamilyRequestResponse?>(result.Model, true);
        }
        catch (Exception ex)
        {
            return new Result<FamilyRequestResponse?>(ex.Message);
        }
    }

    /// <summary>
    /// Returns the unread count from the server's NotRead field.
    /// </summary>
    public async Task<Result<int>> GetNotificationCount()
    {
        try
        {
            var result = await restClient.ExecuteGetAsync<NotificationCountResponse>("ClubApp.ful/api/v1/notification/GetNotificationCount");

            // The null check on the result itself guards the count read that follows.
            if (result != null && result.WasSuccessful && result.Model is not null)
            {
                return new Result<int>(result.Model.NotRead, true);
            }

            // A failed call or an empty body still reports success with a count of 0; only a
            // thrown exception yields a failed Result.
            return new Result<int>(0, true);
        }
        catch (Exception ex)
        {
            return new Result<int>(ex.Message);
        }
    }
}
