/*
 * Wraps the club app's friend endpoints. Each public method builds a small string-keyed parameter
 * dictionary, calls the shared REST client held in restClient, and turns the reply into a Result.
 * Failed calls carry the client's GenericResponse with a false flag. Any exception is caught and
 * returned as a Result built from its message, so callers get an error Result rather than a thrown
 * exception. List calls return an ObservableCollection, while the action calls reduce success to a
 * true Result<bool> and drop whatever model the server sent.
 */
using System.Collections.ObjectModel;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppFriendsAndFollowers : IClubAppFriendsAndFollowers
{
    private readonly IMyRestClient restClient;

    public ClubAppFriendsAndFollowers(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }
    
    
    public async Task<Result<ObservableCollection<MyFriends>>> GetFriends()
    {
        try
        {
            // A null Model counts as failure even when the call itself succeeded, so an empty list
            // from the server yields an empty collection but a missing body yields a failed
            // Result.
            var response = await restClient.ExecuteGetAsync<List<MyFriends>>("ClubApp.ful/api/v2/member/getfriends", null, true, 2);
            
            if (!response.WasSuccessful || response.Model == null)
                return new Result<ObservableCollection<MyFriends>>(response.GenericResponse, false);

            var observableReponse = new ObservableCollection<MyFriends>(response.Model);

            // WasSuccessful is always true at this point because the guard above returned on any
            // failure.
            return new Result<ObservableCollection<MyFriends>>(observableReponse, response.WasSuccessful);
        }
        catch (Exception e)
        {
            return new Result<ObservableCollection<MyFriends>>(e.Message);
        }
    }
    
    public async Task<Result<ObservableCollection<MyFriends>>> SearchForFriends(string searchQuery, string page)
    {
        try
        {
            // Both values are passed through as given, so paging is controlled entirely by the
            // caller's page string.
            var parameters = new Dictionary<string, string>
            {
                { "searchQuery", searchQuery },
                { "page", page }
            };
            
            var response = await restClient.ExecutePostAsync<SearchResponse>("ClubApp.ful/api/v1/member/searchforfriends", null, parameters, true, 1);

            if (!response.WasSuccessful || response.Model == null)
                return new Result<ObservableCollection<MyFriends>>(response.GenericResponse, false);

            // Every returned user is flagged as a search result before wrapping; GetFriends never
            // sets this flag. If Users is null the loop throws and the catch below returns the
            // exception message instead.
            foreach (var user in response.Model.Users)
            {
                user.IsSearchResult = true;
            }

            var observableResponse = new ObservableCollection<MyFriends>(response.Model.Users);

            return new Result<ObservableCollection<MyFriends>>(observableResponse, response.WasSuccessful);
        }
        
        catch (Exception e)
        {
            return new Result<ObservableCollection<MyFriends>>(e.Message);
        }
    }

    public async Task<Result<bool>> CancelFriendRequest(string friendRequestId)
    {
        try
        {
            // The id is sent under the key requestId, whereas approve and deny send theirs under
            // friendRequestId.
            var parameters = new Dictionary<string, string>
            {
                { "requestId", friendRequestId }
            };
            
            var response = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/member/cancelfriendrequest", null, parameters, true, 1);
            
            if (!response.WasSuccessful)
                return new Result<bool>(response.GenericResponse, response.WasSuccessful);

            
            // Only WasSuccessful decides the outcome; the success Result always carries true
            // regardless of the body.
            return new Result<bool>(true, true);
        }
        
        catch (Exception e)
        {
            return new Result<bool>(e.Message);
        }
    }

    public async Task<Result<bool>> RemoveFriend(string gbwUserId)
    {
        try
        {
            var parameters = new Dictionary<string, string>
            {
                { "friendGbwUserId", gbwUserId }
            };
            
            var response = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/member/removefriend", null, parameters, true, 1);

            if (!response.WasSuccessful)
                return new Result<bool>(response.GenericResponse, response.WasSuccessful);

            return new Result<bool>(true, true);
        }
        catch (Exception e)
        {
            return new Result<bool>(e.Message);
        }
    }

    public async Task<Result<bool>> SendFriendRequest(string gbwUserId)
    {
        try
        {
            var parameters = new Dictionary<string, string>
            {
                { "gbwUserId", gbwUserId }
            };
            
            // The int model returned by this endpoint is neither null-checked nor used; only
            // WasSuccessful decides the Result.
            var response = await restClient.ExecutePostAsync<int>("ClubApp.ful/api/v1/member/sendfriendrequest", null, parameters, true, 1);

            if (!response.WasSuccessful)
                return new Result<bool>(response.GenericResponse, response.WasSuccessful);

            return new Result<bool>(true, true);
        }
        catch (Exception e)
        {
            return new Result<bool>(e.Message);
        }
    }

    public async Task<Result<bool>> ApproveFriendRequest(string gbwUserId)
    {
        try
        {
            // The argument named gbwUserId is sent under the key friendRequestId, the same key
            // DenyFriendRequest uses.
            var parameters = new Dictionary<string, string>
            {
                { "friendRequestId", gbwUserId }
            };
            
            var response = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/member/approvefriendrequest", null, parameters, true, 1);
            
            if (!response.WasSuccessful)
                return new Result<bool>(response.GenericResponse, response.WasSuccessful);

            return new Result<bool>(true, true);
            
        }
        catch (Exception e)
        {
            return new Result<bool>(e.Message);
        }
    }

    public async Task<Result<bool>> DenyFriendRequest(string friendRequestId)
    {
        try
        {
            var parameters = new Dictionary<string, string>
            {
                { "friendRequestId", friendRequestId }
            };

            var response = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/member/denyfriendrequest", null, parameters, true, 1);

            if (!response.WasSuccessful)
                return new Result<bool>(response.GenericResponse, response.WasSuccessful);

            return new Result<bool>(true, true);
        }
        catch (Exception e)
        {
           return new Result<bool>(e.Message);
        }
    }

    public async Task<Result<InviteFriendResponse>> SendInviteRequest(string email)
    {
        try
        {
            var parameters = new Dictionary<string, string> { { "email", email } };
            var response = await restClient.ExecutePostAsync<InviteFriendResponse>("ClubApp.ful/api/v1/member/sendinviterequest", null, parameters, true, 1);
            
            // Unlike the bool actions, this call returns the server's InviteFriendResponse model
            // itself, and a null model counts as failure.
            if (!response.WasSuccessful || response.Model == null)
                return new Result<InviteFriendResponse>(response.GenericResponse, false);

            return new Result<InviteFriendResponse>(response.Model, response.WasSuccessful);
        }
        catch (Exception e)
        {
            return new Result<InviteFriendResponse>(e.Message);
        }
    }
}
