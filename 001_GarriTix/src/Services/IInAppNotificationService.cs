/*
 * Notification service contract that matches the notification API calls and also holds a shared
 * observable Notifications collection for views to bind. The mark-read calls return a plain bool,
 * unlike the Result<bool> used by the API. The family invite and family request calls return a
 * FamilyRequestResponse inside a Result.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using GarriTix.Models.Local;

namespace GarriTix.Services
{
    public interface IInAppNotificationService
    {
        /// <summary>
        /// The collection is settable, so replacing it means a view bound to the old instance must
        /// rebind.
        /// </summary>
        ObservableCollection<NotificationModel> Notifications { get; set; }
        /// <summary>
        /// A settable flag exposed next to UpdateNotifications; this contract does not enforce it.
        /// </summary>
        bool UpdateNotificationRunning { get; set; }

        Task<Result<bool>> UpdateNotifications();
        Task<bool> MarkAllNotificationsAsRead();
        Task<bool> MarkNotificationsAsRead(List<int> notifications);
        Task<Result<NotificationResponse>> GetNotifications(int page, int pageSize);
        Task<Result<int>> GetUnreadNotifications();
        Task<Result<FamilyRequestResponse>> ApproveFamilyInvite(string familyInviteId);
        Task<Result<FamilyRequestResponse>> DenyFamilyInvite(string familyInviteId);
        Task<Result<FamilyRequestResponse>> ApproveFamilyRequest(string familyInviteId);
        Task<Result<FamilyRequestResponse>> DenyFamilyRequest(string familyInviteId);
    }
}
