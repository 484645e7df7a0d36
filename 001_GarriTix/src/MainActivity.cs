using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using NativeMedia;
using Plugin.Firebase.CloudMessaging;
using Result = Android.App.Result;

namespace GarriTix
{
    /// <summary>
    /// SingleTask keeps a single instance, so deep links and repeat launches arrive in OnNewIntent
    /// instead of creating a new activity.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[]
        {
            Android.Content.Intent.CategoryDefault,
            Android.Content.Intent.CategoryBrowsable
        },
        DataScheme = "garritix",
        DataHost = "openapp")]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            NativeMedia.Platform.Init(this, bundle);

            Acr.UserDialogs.UserDialogs.Init(this);
        }

        protected override void OnPause()
        {
            // The Secure flag keeps the screen content out of screenshots and the recent-apps
            // preview while the activity is paused. OnResume clears the flag again.
            Window?.AddFlags(Android.Views.WindowManagerFlags.Secure);
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();

            Window?.ClearFlags(Android.Views.WindowManagerFlags.Secure);
            WeakReferenceMessenger.Default.Send<AndroidResumedMessage>(new AndroidResumedMessage(true));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            // Check if the result code and request code are related to the media selection process
            if (intent != null && NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, intent))
            {
                // Only results the media library recognises, and only with a non-null intent, are
                // passed to it. The base method is called for every result.
                NativeMedia.Platform.OnActivityResult(requestCode, resultCode, intent);
            }
            base.OnActivityResult(requestCode, resultCode, intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Taps on push notifications that arrive while the single instance already exists are
            // handed to the Firebase messaging plugin here.
            FirebaseCloudMessagingImplementation.OnNewIntent(intent);
        }
    }
}
