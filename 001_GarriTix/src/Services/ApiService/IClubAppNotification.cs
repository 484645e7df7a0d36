/*
 * Notification API contract. It covers paged listing by page and pageSize, an unread count, and
 * marking notifications read, either all at once or by an id list.
 */
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppNotification
    {
        Task<Result<Models.NotificationResponse>> GetNotifications(int page, int pageSize);

        Task<Result<bool>> MarkAllNotificationsAsRead();

        Task<Result<bool>> MarkNotificationsAsRead(List<int> notifications);

        Task<Result<int>> GetNotificationCount();

        /// <summary>
        /// Family invites and family requests have separate approve and deny calls, each taking its
        /// own string id and returning a FamilyRequestResponse.
        /// </summary>
        Task<Result<Models.FamilyRequestResponse>> ApproveFamilyInvite(string familyInviteId);

        Task<Result<Models.FamilyRequestResponse>> DenyFamilyInvite(string familyInviteId);

        Task<Result<Models.FamilyRequestResponse>> ApproveFamilyRequest(string familyRequestId);

        Task<Result<Models.FamilyRequestResponse>> DenyFamilyRequest(string familyRequestId);
    }
}
