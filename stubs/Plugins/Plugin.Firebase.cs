// Stand-in for Plugin.Firebase CloudMessaging and Analytics (not served here): no push service; the host delivers taps through SimulateTap.
// Analytics prints each event and user property as an ANALYTICS line.
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging
{
    public class FCMNotification(string title, string body, IDictionary<string, string> data)
    {
        public string Title { get; } = title;
        public string Body { get; } = body;
        public IDictionary<string, string> Data { get; } = data;
    }

    public interface IFirebaseCloudMessaging
    {
        event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
        event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;
        Task CheckIfValidAsync();
        Task<string> GetTokenAsync();
    }

    public static class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingImplementation();
    }

    public class FirebaseCloudMessagingImplementation : IFirebaseCloudMessaging
    {
        /// <summary>
        /// NotificationReceived is never raised here. Only SimulateTap raises NotificationTapped,
        /// with a null title and body.
        /// </summary>
        public event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
        public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

        /// <summary>
        /// This completes at once without checking whether the device can receive pushes.
        /// </summary>
        public Task CheckIfValidAsync() => Task.CompletedTask;
        /// <summary>
        /// Every call yields the same fixed token, unlike Firebase, which issues a token for each
        /// installation.
        /// </summary>
        public Task<string> GetTokenAsync() => Task.FromResult("standin-device-token-0001");

        // The user taps a push whose data payload is given.
        public void SimulateTap(IDictionary<string, string> data) =>
            NotificationTapped?.Invoke(this, new FCMNotificationTappedEventArgs(new FCMNotification(null, null, data)));
    }
}

namespace Plugin.Firebase.CloudMessaging.EventArgs
{
    public class FCMNotificationReceivedEventArgs(FCMNotification notification) : System.EventArgs
    {
        public FCMNotification Notification { get; } = notification;
    }

    public class FCMNotificationTappedEventArgs(FCMNotification notification) : System.EventArgs
    {
        public FCMNotification Notification { get; } = notification;
    }
}

namespace Plugin.Firebase.Analytics
{
    public interface IFirebaseAnalytics
    {
        void LogEvent(string eventName, IDictionary<string, object> parameters);
        void SetUserProperty(string name, string value);
    }

    public static class CrossFirebaseAnalytics
    {
        public static IFirebaseAnalytics Current { get; } = new FirebaseAnalyticsImplementation();
    }

    public class FirebaseAnalyticsImplementation : IFirebaseAnalytics
    {
        public void LogEvent(string eventName, IDictionary<string, object> parameters) =>
            Console.WriteLine($"ANALYTICS {eventName}" + string.Concat(parameters?.Select(p => $" {p.Key}={p.Value}") ?? []));

        public void SetUserProperty(string name, string value) => Console.WriteLine($"ANALYTICS property {name}={value}");
    }
}
