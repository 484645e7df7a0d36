/*
 * Declares the contract for device push registration. It covers checking the notification
 * configuration, registering a token for a username when needed, and checking or saving the token
 * last registered. It also covers listing stored tokens with their timestamps, unregistering the
 * device, and reading or setting an opt-out value typed by an enum nested in
 * NotificationServiceBase.
 */
using System.Collections.Generic;

namespace EvriLia.Maui.Services.FirebaseServices
{
    public interface INotificationService
    {
        Task<Tuple<bool, string>> ValidateNotificationConfig();
        Task<bool> RegisterFcmTokenIfNeeded(string token, string username);
        List<Tuple<DateTime, string>> GetTokens();
        Task<bool> UnregisterDevice();
        bool IsRegisteredForNotifications();
        NotificationServiceBase.OptOutForNotificationsEnum HasOptOutForNotifications(NotificationServiceBase.OptOutForNotificationsEnum defaultValue);
        void SetOptOutForNotifications(NotificationServiceBase.OptOutForNotificationsEnum value);
        void UpdateOptOutForNotificationsFromOs();
        bool TokenIsRegisteredInBackend(string token, string username);
        void SaveLastRegisteredToken(string token, string username);
    }
}
