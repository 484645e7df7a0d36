#if ANDROID
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
#endif
using GarriTix.Resources.Translations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
#if ANDROID
using Java.IO;
using Android.App;
using Android.Net;
using Android.Graphics.Pdf;
using Android.Provider;
#endif
using OperatingSystem = System.OperatingSystem;
using Path = System.IO.Path;
#if ANDROID
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using Android.Content.PM;
#endif

namespace GarriTix.Services
{
    /// <summary>
    /// Android implementation of sharing and saving media; every share writes a fixed temporary
    /// file under the app's external Pictures folder and exposes it through the app's FileProvider.
    /// </summary>
    public class StageShareService:IStageShareService
    {
#if ANDROID
        private readonly Context _context;
#endif
        public StageShareService()
        {
#if ANDROID
            // The application context outlives any page, but starting activities from it needs the
            // NewTask flag, which the chooser paths set.
            _context = Android.App.Application.Context;
#endif
        }
        
        public void ShareVideo(byte[] videobytes)
        {
#if ANDROID
            // Always the same file name, so a second share overwrites the first file even if the
            // receiving app has not read it yet.
            string fullPath = _context.GetExternalFilesDir(Environment.DirectoryPictures)
                              + Java.IO.File.Separator + "tmpShare.mp4";
            System.IO.File.WriteAllBytes(fullPath, videobytes);

            Java.IO.File file = new Java.IO.File(fullPath);

            // The authority must match the provider declared in the manifest as package name plus
            // ".fileprovider", or this call throws.
            var uri = FileProvider.GetUriForFile(_context.ApplicationContext, _context.ApplicationContext.PackageName + ".fileprovider", file);
            var intent = new Intent("com.instagram.share.ADD_TO_STORY");

            intent.PutExtra("source_application", _context.ApplicationContext.PackageName);
            // The story intent carries the video as its data URI, while the picture variant passes
            // it as an extra instead.
            intent.SetDataAndType(uri, "video/*");
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // No resolve check here, so starting the intent throws if no app handles the story
            // action.
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivityForResult(intent, 0);
#endif

        }

        /// <summary>
        /// Shares a picture to an Instagram story as an interactive sticker over a fixed two-tone
        /// background.
        /// </summary>
        public void SharePolaroid(byte[] imagebytes)
        {
#if ANDROID
            string fullPath = _context.GetExternalFilesDir(Environment.DirectoryPictures)
                              + Java.IO.File.Separator + "tmpShare.png";
            System.IO.File.WriteAllBytes(fullPath, imagebytes);

            Java.IO.File file = new Java.IO.File(fullPath);
            var uri = FileProvider.GetUriForFile(_context.ApplicationContext, _context.ApplicationContext.PackageName + ".fileprovider", file);

            var intent = new Intent("com.instagram.share.ADD_TO_STORY");
            intent.PutExtra("source_application", _context.ApplicationContext.PackageName);
            intent.SetType("image/png");
            intent.PutExtra("interactive_asset_uri", uri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.PutExtra("top_background_color", "#F1EFF3");
            intent.PutExtra("bottom_background_color", "#F1EFF3");


            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // An extra URI is not covered by the intent flag alone, so read access is granted to
            // the Instagram package explicitly.
            activity.GrantUriPermission("com.instagram.android", uri, ActivityFlags.GrantReadUriPermission);
            // From Android 13 the flags overload of ResolveActivity takes a ResolveInfoFlags
            // object; the int overload is used before that.
            if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
            {
                // When no activity resolves, the method returns silently without any feedback.
                if (activity.PackageManager.ResolveActivity(intent, PackageManager.ResolveInfoFlags.Of(0)) != null)
                {
                    activity.StartActivityForResult(intent, 0);
                }
            }
            else
            {
                if (activity.PackageManager.ResolveActivity(intent, 0) != null)
                {
                    activity.StartActivityForResult(intent, 0);
                }
            }
#endif
        }

        /// <summary>
        /// Returns true only when the Instagram package is installed and visible to this app; a
        /// missing package raises NameNotFoundException, which maps to false.
        /// </summary>
        public bool InstagramSupport()
        {
#if ANDROID
            var pm = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.PackageManager; ;
            var packageName = "com.instagram.android";
            try
            {
                if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
                {
                    pm.GetPackageInfo(packageName, PackageManager.PackageInfoFlags.Of((long)PackageInfoFlags.MetaData));
                }
                else
                {
                    pm.GetPackageInfo(packageName, 0);
                }
                return true;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                return false;
            }
#else
            return false;
#endif
        }
        
        /// <summary>
        /// Opens the system chooser with the URL as plain text; the returned task is already
        /// completed.
        /// </summary>
        public Task ShareUrl(string url)
        {
#if ANDROID
            Intent shareIntent = new Intent(Intent.ActionSend);
            if (shareIntent != null)
            {
                shareIntent.SetType("text/plain");
                shareIntent.PutExtra(Intent.ExtraText, url);

                Intent chooserIntent = Intent.CreateChooser(shareIntent, AppResources.Share);
                chooserIntent.SetFlags(ActivityFlags.NewTask);
                _context.StartActivity(chooserIntent);
            }
#else
            return Share.Default.RequestAsync(new ShareTextRequest(url, AppResources.Share));
#endif
                
            return  Task.FromResult(true);
        }

        /// <summary>
        /// Copies the file at filePath into the shared temporary PNG and offers it through the
        /// chooser; title and message are not both used, only title heads the chooser.
        /// </summary>
        public Task Show(string title, string message, string filePath)
        {
#if ANDROID

            // Shares the same path as SharePolaroid, so the two overwrite each other.
            string fullPath = _context.GetExternalFilesDir(Environment.DirectoryPictures)
                              + Java.IO.File.Separator + "tmpShare.png";
            using (StreamReader inputStreamReader = new StreamReader(filePath))
            using (var byteArrayOutputStream = new MemoryStream())
            {
                inputStreamReader.BaseStream.CopyTo(byteArrayOutputStream);
                var bytes = byteArrayOutputStream.ToArray();
                System.IO.File.WriteAllBytes(fullPath, bytes);
                Java.IO.File file = new Java.IO.File(fullPath);
            }
            
            Java.IO.File file2 = new Java.IO.File(fullPath);
            var uri = FileProvider.GetUriForFile(_context.ApplicationContext, _context.ApplicationContext.PackageName + ".fileprovider", file2);
            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            //send bytestream
            sendIntent.SetType("image/*");
            sendIntent.PutExtra(Intent.ExtraStream, uri);
            sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            var chooserIntent = Intent.CreateChooser(sendIntent, title);
            chooserIntent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(chooserIntent);
#endif

            return Task.FromResult(true);
        }

        public void SaveToCameraRoll(string filePath)
        {
#if ANDROID
            // Inserts into the gallery with a fixed title and no description.
            MediaStore.Images.Media.InsertImage(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ContentResolver, filePath, "Title", null);
#else
            Console.WriteLine($"SAVE {filePath}"); // no gallery here: the host prints it
#endif
        }
    }
}
