/*
 * Registers Firebase Cloud Messaging as a singleton service and hooks Android activity creation to
 * set up Firebase. On each activity OnCreate, Firebase core and analytics are initialized and the
 * activity's starting intent is passed to the messaging plugin. On Android 8.0 or later it also
 * creates a notification channel and gives the messaging plugin its channel id and small icon.
 * Failures while registering are reported through the log service, and the builder is returned
 * either way.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Platform;
using Plugin.Firebase.Analytics;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.Core.Platforms.Android;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Services.FirebaseServices
{
    public static class FirebaseAppBuilderExtensions
    {
        /// <summary>
        /// Register EvriLia.Maui Firebase services
        /// </summary>
        /// <param name="builder">Parent</param>
        public static MauiAppBuilder UseEvriLiaMauiFirebase(this MauiAppBuilder builder)
        {
            RegisterFirebaseServices(builder);
            return builder;
        }

        private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
        {
            try
            {
                // The factory reads CrossFirebaseCloudMessaging.Current only when the service is
                // first resolved, and the container then reuses that instance.
                builder.Services.AddSingleton<IFirebaseCloudMessaging>(_ => CrossFirebaseCloudMessaging.Current);

                // The try block covers only this registration step, because the lambda below runs
                // later, during activity creation.
                builder.ConfigureLifecycleEvents(events =>
                {
                    events.AddAndroid(android => android.OnCreate((activity, _) =>
                    {
#pragma warning disable 0618
                        CrossFirebase.Initialize(activity);
#pragma warning restore 0618
                        FirebaseAnalyticsImplementation.Initialize(activity);

                        FirebaseCloudMessagingImplementation.OnNewIntent(activity.Intent);

                        // Notification channels exist only from API 26 (O). On older versions
                        // neither the channel id nor the icon is set.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        {
                            // A package named "com.example.app" gives the channel id
                            // "com.example.app.general".
                            var channelId = $"{activity.PackageName}.general";
                            var notificationManager =
                                (NotificationManager) activity.GetSystemService(Context.NotificationService);
                            var channel = new NotificationChannel(channelId, "General", NotificationImportance.Default);
                            notificationManager.CreateNotificationChannel(channel);

                            FirebaseCloudMessagingImplementation.ChannelId = channelId;

                            FirebaseCloudMessagingImplementation.SmallIconRef = activity.Resources!.GetDrawableId(
                                activity.PackageName,
                                "not_icon.png");
                        }
                    }));
                });
                return builder;
            }
            catch (Exception ex)
            {
                Dictionary<string, object> propertiesToAdd = new() { { "Info", "Error in RegisterFirebaseServices" } };
                ServiceHelper.GetService<ILogService>().ReportError(ex, propertiesToAdd);
                return builder;
            }
        }
    }
}
