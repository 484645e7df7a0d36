using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.IO;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Models;

namespace EvriLia.Shared
{
    public static class BramezoGlobals
    {
		public static string ApplicationTitle { get; set; } = "";
		public static string LanguageCode { get; set; } = "";

        /// <summary>
        /// Startup failures accumulate here; the list starts empty rather than null, so callers can
        /// add without checking.
        /// </summary>
        public static List<StartUppError> StartupErrors { get; set;} = new List<StartUppError>();
        public static object App { get; set; }
		public static BramezoAppSettings AppSettings { get; set; }
		public static BackendStatus BackendStatus { get; set; }
        public static DateTime LastOnSleep { get; set; }
        public static DateTime LastOnStart { get; set; }
        public static DateTime LastOnResume { get; set; }
        public static bool KeepScreenOn { get; set; }

        public static bool LottieAnimationDone { get; set; }

        public static ApplicationState ApplicationState { get; set; }
        public static bool ApplicationLockdownNoInternetOrBackendStatus { get; set; }

        public static void SendTmActivitySpinnerMessage(bool isRunning)
        {
            TsActivitySpinnerMessage message = new TsActivitySpinnerMessage(isRunning);
            // Goes to any recipient registered for this message type; with none registered the
            // message is simply dropped.
            WeakReferenceMessenger.Default.Send(message);
        }


        public static string PrivMediaFolder()
		{
            if(!Directory.Exists(FileSystem.AppDataDirectory + "/priv_media"))
			{
				// CreateDirectory below uses a relative name, so the process working directory is
				// switched to the app data folder first.
				Directory.SetCurrentDirectory(FileSystem.AppDataDirectory);
                Directory.CreateDirectory("priv_media");

            }

			return FileSystem.AppDataDirectory + "/priv_media";


        }

        /// <summary>
        /// -1 means no measurement has been taken yet.
        /// </summary>
        public static float FreeSpaceAppDirDrive = -1.0f;
        public static bool SetFreeAvailableForAppFolder(out float freeSpaceAppDirDrive)
        {
			try
			{
                freeSpaceAppDirDrive = -1.0f;
                // Bytes to megabytes: 2147483648 bytes / 1024 / 1024 gives 2048.
#if ANDROID
                float externalPublicStorageFreeMbytes = Android.OS.Environment.ExternalStorageDirectory.UsableSpace / 1024f / 1024f;
#else
                float externalPublicStorageFreeMbytes = new DriveInfo(FileSystem.AppDataDirectory).AvailableFreeSpace / 1024f / 1024f;
#endif
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Console.WriteLine("Free space external Native Drive:" + externalPublicStorageFreeMbytes.ToString() + " Mb");
                });

                freeSpaceAppDirDrive = externalPublicStorageFreeMbytes;

                return true;
            }
			catch (Exception)
			{
                // On any failure the out value is -1 and false is returned, so callers test the
                // return value before trusting the size.
                freeSpaceAppDirDrive = -1.0f;
                return false;
            }
		}

    }
}
