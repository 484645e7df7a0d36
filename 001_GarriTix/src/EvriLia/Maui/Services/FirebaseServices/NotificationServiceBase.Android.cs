#if ANDROID
using AndroidX.Core.App;
#endif
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Plugin.Firebase.CloudMessaging;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Services.FirebaseServices
{
    /// <summary>
    /// Android notification service. It keeps the user's notification choice in preferences,
    /// fetches the messaging token, and remembers which token and username were last registered.
    /// </summary>
    public class NotificationServiceBase : INotificationService
    {
        /// <summary>
        /// Persisted as int in preferences, so existing numeric values must not change.
        /// </summary>
        public enum OptOutForNotificationsEnum
        {
            Unknown = 0,
            Allowed = 1,
            NotAllowed = 2
        }

        /// <summary>
        /// Tokens seen by this instance, with the time each was first seen. Kept in memory only.
        /// </summary>
        private List<Tuple<DateTime, string>> tokens = [];
        readonly ILogService logService;
        readonly IPlatformFunctions platformFunctions;

        public NotificationServiceBase(ILogService logService, IPlatformFunctions platformFunctions)
        {
            this.logService = logService;
            this.platformFunctions = platformFunctions;
        }

        /// <summary>
        /// Returns defaultValue when no value has been stored yet.
        /// </summary>
        public OptOutForNotificationsEnum HasOptOutForNotifications(OptOutForNotificationsEnum defaultValue)
        {
            return (OptOutForNotificationsEnum) platformFunctions.GetPreferences("has_opt_out_for_notifications", (int) defaultValue);
        }

        public void SetOptOutForNotifications(OptOutForNotificationsEnum value)
        {
            platformFunctions.SetPreferences("has_opt_out_for_notifications", (int) value);
        }

        /// <summary>
        /// Check if the app is allowed to show notifications on the device
        /// </summary>
        /// <returns>True if allowed, false if not</returns>
#if ANDROID
        public bool IsRegisteredForNotifications() => NotificationManagerCompat.From(Android.App.Application.Context).AreNotificationsEnabled();
#else
        public bool IsRegisteredForNotifications() => true;
#endif

        /// <summary>
        /// Copies the current OS setting into the stored choice. Does nothing while the stored
        /// value is still Unknown.
        /// </summary>
        public void UpdateOptOutForNotificationsFromOs()
        {
            bool isSet = IsRegisteredForNotifications();
            bool isOptOut = HasOptOutForNotifications(OptOutForNotificationsEnum.Unknown) != OptOutForNotificationsEnum.Unknown;

            if (!isOptOut) return;

            if (isSet)
            {
                SetOptOutForNotifications(OptOutForNotificationsEnum.Allowed);
            }
            else
            {
                SetOptOutForNotifications(OptOutForNotificationsEnum.NotAllowed);
            }
        }

        /// <summary>
        /// True only when both the stored token and the stored username equal the arguments.
        /// </summary>
        public bool TokenIsRegisteredInBackend(string token, string username)
        {
            var lastRegisteredToken = platformFunctions.GetPreferences("last_registered_token_notifications", token);
            var username2 = platformFunctions.GetPreferences("last_registered_username_notifications", token);

            return lastRegisteredToken == token && username2 == username;
        }

        public void SaveLastRegisteredToken(string token, string username)
        {
            platformFunctions.SetPreferences("last_registered_token_notifications", token);
            platformFunctions.SetPreferences("last_registered_username_notifications", username);
        }

        /// <summary>
        /// This method will check if the user have given the app permission to show notifications
        /// </summary>
        public async Task<Tuple<bool, string>> ValidateNotificationConfig()
        {
            var isSet = IsRegisteredForNotifications();
            var optedOut = HasOptOutForNotifications(OptOutForNotificationsEnum.Unknown);

            // The user was recorded as not allowing notifications and the OS still disables them,
            // so the permission prompt is skipped.
            if (!isSet && optedOut == OptOutForNotificationsEnum.NotAllowed)
            {
                return new Tuple<bool, string>(false, "");
            }

            // This may show the permission prompt, so the OS state is read again afterwards.
            var resFirebase = await CheckIfValidExist();

            isSet = IsRegisteredForNotifications();
            if (isSet)
            {
                SetOptOutForNotifications(OptOutForNotificationsEnum.Allowed);
            }
            else
            {
                SetOptOutForNotifications(OptOutForNotificationsEnum.NotAllowed);
            }

            // The first item is true even if fetching the token failed. In that case the token is
            // empty.
            return new Tuple<bool, string>(true, resFirebase.Item2);
        }

        /// <summary>
        /// Request notification permission and fetch the Firebase token
        /// </summary>
        public async Task<Tuple<bool, string>> CheckIfValidExist()
        {
            // A token cannot be obtained on an iOS simulator.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                logService.ConsoleWriteLineDebug("FirebaseToken: Not supported on Simulator on IOS");
                return await Task.FromResult(new Tuple<bool, string>(false, ""));
            }

            try
            {
#if ANDROID
                // Android 13 and later require a runtime permission for notifications. The result
                // is not checked, and the token is fetched either way.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    await Permissions.RequestAsync<Permissions.PostNotifications>();
#endif


                await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();

                var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();

                logService.ConsoleWriteLineDebug("CheckIfValid Firebase token: " + token);

                if (string.IsNullOrEmpty(token))
                {
                    return await Task.FromResult(new Tuple<bool, string>(false, ""));
                }
                else if (!tokens.Any(x => x.Item2 == token))
                {
                    tokens.Add(new Tuple<DateTime, string>(DateTime.Now, token));
                }

                return await Task.FromResult(new Tuple<bool, string>(true, token));
            }
            catch (Exception e)
            {
                Dictionary<string, object> propertiesToAdd = new() { { "Info", "Error in RegisterFcmTokenIfNeeded" } };
                logService.ReportError(e, propertiesToAdd);
            }

            // Reached only after an exception.
            return await Task.FromResult(new Tuple<bool, string>(false, ""));
        }

        public virtual async Task<bool> RegisterFcmTokenIfNeeded(string token, string username)
        {
            logService.ConsoleWriteLineDebug("RegisterFcmTokenIfNeeded: " + token);
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Clears the stored token and username pair.
        /// </summary>
        public virtual async Task<bool> UnregisterDevice()
        {
            platformFunctions.SetPreferences("last_registered_token_notifications", "");
            platformFunctions.SetPreferences("last_registered_username_notifications", "");
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Returns the live list, so callers see later additions.
        /// </summary>
        public List<Tuple<DateTime, string>> GetTokens()
        {
            return tokens;
        }
    }
}
