/*
 * Friend management API contract. Remove, send and approve calls take a gbwUserId, while deny and
 * cancel take a friendRequestId, so callers need the request id and not just the user id. Search
 * is paged, with the page passed as a string, and invites are sent by email.
 */
using EvriLia.Shared.Helpers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppFriendsAndFollowers
    {
        Task<Result<ObservableCollection<Models.MyFriends>>> GetFriends();

        Task<Result<bool>> RemoveFriend(string gbwUserId);

        Task<Result<bool>> SendFriendRequest(string gbwUserId);

        Task<Result<bool>> ApproveFriendRequest(string gbwUserId);

        Task<Result<bool>> DenyFriendRequest(string friendRequestId);

        Task<Result<ObservableCollection<Models.MyFriends>>> SearchForFriends(string searchQuery, string page);

        Task<Result<Models.InviteFriendResponse>> SendInviteRequest(string email);

        Task<Result<bool>> CancelFriendRequest(string friendRequestId);
    }
}
