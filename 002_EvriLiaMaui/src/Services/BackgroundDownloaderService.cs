#if ANDROID
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
#endif
using CommunityToolkit.Mvvm.Messaging;
#if ANDROID
using Java.IO;
#endif
using EvriLia.Maui.Messages;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
#if ANDROID
using Environment = Android.OS.Environment;
#endif
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Path = System.IO.Path;
#if ANDROID
using Uri = Android.Net.Uri;
#endif

namespace EvriLia.Maui.Services
{
    /// <summary>
    /// Starts downloads through the Android DownloadManager into the public Downloads folder;
    /// DownloadCompletedBroadcastReceiver later moves each finished file into app storage.
    /// </summary>
    public class BackgroundDownloaderService : IBackgroundDownloaderService
    {
        private const string Identifier = "com.evrilia.BackgroundSession";
        private readonly ILogService logService;

        public Action BackgroundSessionCompletionHandler
        {
            get;
            set;
        }

        public BackgroundDownloaderService()
        {
            logService = ServiceHelper.GetService<ILogService>();
        }

        public void Start(string downloadUrlString)
        {
#if ANDROID
            var indexName = downloadUrlString.LastIndexOf("/");
            var localFileName = downloadUrlString.Substring(indexName + 1 , downloadUrlString.Length - (indexName + 1));
            var destinationPath = Path.Combine(DocumentPath(), localFileName);
            // Any older file with the same name is removed first, so the new download is saved
            // under that exact name.
            if (File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }

            var downloadmanager = DownloadManager.FromContext(Android.App.Application.Context);
            var request = new DownloadManager.Request(Uri.Parse(downloadUrlString));
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.SetDestinationUri(ToNativeUri(destinationPath));
            // Metered networks are allowed, so the download does not wait for Wi-Fi.
            request.SetAllowedOverMetered(true);
            // Enqueue returns at once; completion arrives only through the
            // ACTION_DOWNLOAD_COMPLETE broadcast.
            downloadmanager.Enqueue(request);
            logService.ConsoleWriteLineDebug("Download manager successfully started the download.");
#endif
        }

#if ANDROID
        private static Uri ToNativeUri(string filePath)
        {
            return Uri.FromFile(new Java.IO.File(filePath));
        }
#endif

        public string DocumentPath()
        {
#if ANDROID
            var downloadFolder = Environment.DirectoryDownloads;
            var androidDownloadPath = Android.OS.Environment.GetExternalStoragePublicDirectory(downloadFolder).AbsolutePath;
            return androidDownloadPath;
#else
            return null;
#endif
        }
    }

#if ANDROID
    /// <summary>
    /// Receives every download-complete broadcast and checks its action, so it also runs for
    /// downloads this service did not start.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { DownloadManager.ActionDownloadComplete })]
    public class DownloadCompletedBroadcastReceiver : BroadcastReceiver
    {
        private readonly ILogService logService;

        public DownloadCompletedBroadcastReceiver()
        {
            logService = ServiceHelper.GetService<ILogService>();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            // Intents without extras carry no download id and are ignored.
            if (DownloadManager.ActionDownloadComplete.Equals(action) && intent.Extras != null)
            {
                var extras = intent.Extras;
                var query = new DownloadManager.Query();
                var downloadId = extras.GetLong(DownloadManager.ExtraDownloadId);
                query.SetFilterById(downloadId);
                var c = ((DownloadManager) context.GetSystemService(Context.DownloadService)).InvokeQuery(query);
                // An unknown id gives an empty cursor and nothing is sent; the done message goes
                // out only once a row is found.
                if (c != null && c.MoveToNext())
                {
                    var status = c.GetInt(c.GetColumnIndex(DownloadManager.ColumnStatus));
                    var filePath = c.GetString(c.GetColumnIndex(DownloadManager.ColumnLocalUri))?.Replace("file://", "") ?? string.Empty;
                    var title = c.GetString(c.GetColumnIndex(DownloadManager.ColumnTitle));
                    var fileName = string.Empty;

                    try
                    {
                        if (status == DownloadManager.StatusSuccessful)
                        {
                            var fi1 = new FileInfo(filePath);
                            // The trailing slash is harmless, since Path.Combine adds the file
                            // name after it.
                            var internalDir = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "media/");
                            var name = filePath.ToString();
                            var indexName = name.LastIndexOf("/");
                            fileName = name.Substring(indexName + 1, name.Length - (indexName + 1));

                            var outputPath = Path.Combine(internalDir, fileName);
                            if (File.Exists(outputPath))
                            {
                                File.Delete(outputPath);
                            }

                            // The media folder is created relative to the process current
                            // directory, which is first changed to AppDataDirectory.
                            if (!Directory.Exists(Microsoft.Maui.Storage.FileSystem.AppDataDirectory + "/media"))
                            {
                                Directory.SetCurrentDirectory(Microsoft.Maui.Storage.FileSystem.AppDataDirectory);
                                Directory.CreateDirectory("media");
                            }

                            // The file is copied and then deleted instead of moved, and the whole
                            // file is read into memory at once.
                            if (File.Exists(fi1.FullName))
                            {
                                var document = File.ReadAllBytes(fi1.FullName);
                                File.WriteAllBytes(outputPath, document);
                                File.Delete(fi1.FullName);
                            }

                            logService.ConsoleWriteLineDebug("File downloaded:" + fileName);
                        }
                        else if (status == DownloadManager.StatusFailed)
                        {
                            var reason = c.GetInt(c.GetColumnIndex(DownloadManager.ColumnReason));
                            // Every failure reason takes the same path, whatever its code.
                            switch (reason)
                            {
                                default:
                                    var exceptionData = new Dictionary<string, string>();
                                    exceptionData.Add("filename", filePath);
                                    logService.ReportError(new Exception("Error download file"), "BackgroundDownloadService OnReceive");
                                    break;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        var exceptionData = new Dictionary<string, string>();
                        exceptionData.Add("Error", e.StackTrace);
                        logService.ReportError(e, "BackgroundDownloadService OnReceive");
                    }
                    finally
                    {
                        c.Close();
                        WeakReferenceMessenger.Default.Send(new TmBackgroundDownloadDoneMessage(fileName));
                    }
                }
            }
        }
    }
#endif
}
