/*
 * Wraps MAUI permissions and MediaPicker to capture or pick photos and videos, returning null when
 * permission is missing or when an error is caught and reported to the log service. Each capture
 * or pick first runs a permission check, then calls the picker on the main thread and hands back
 * the file. TakePhoto records the folder holding the captured file in tempPathPictures, which
 * DeletePathTempPictures later removes. Picking photos follows a platform-specific permission path
 * and can send the user to the app settings.
 */
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Services;

public class MediaHelperService: IMediaHelperService
{
    private readonly ILogService logService;
    /// <summary>
    /// Folder of the last captured photo, set by SetDeletePathTempPictures; empty means there is
    /// nothing to delete.
    /// </summary>
    private string tempPathPictures = string.Empty;
    
    public MediaHelperService(ILogService logService)
    {
        this.logService = logService;
    }

    public float MaxImageWidthOrHeight(ImageToScaleType imageToScaleType)
    {
        // Any type other than the three listed returns -1.
        var maxImageWidthOrHeight = -1f;
        switch (imageToScaleType)
        {
            case ImageToScaleType.Thumbnail:
                maxImageWidthOrHeight = 200;
                break;
            case ImageToScaleType.Large:
                maxImageWidthOrHeight = 1600;
                break;
            case ImageToScaleType.List:
                maxImageWidthOrHeight = 1000;
                break;
        }

        return maxImageWidthOrHeight; 
    }

    /// <summary>
    /// Ratios named Landscape are above 1, those named Portrait below 1, and the square ratio is
    /// exactly 1; the 3To2 and 4To5 names match 1.5 and 0.8.
    /// </summary>
    public static readonly float LandscapeCropRatio = 1.425f;
    public static readonly float Landscape3To2CropRatio = 1.5f;
    public static readonly float LandscapeXCropRatio = 1.605f;
    public static readonly float LandscapeXxCropRatio = 2.166f;
    public static readonly float LandscapeXxxCropRatio = 2.666f;
    public static readonly float LandscapeXxxxCropRatio = 1.777f;
    public static readonly float PortraitCropRatio = 0.66f;
    public static readonly float Portrait4To5CropRatio = 0.8f;
    public static readonly float StandardPhotoRatio = 1.3333334f;
    public static readonly float SquareCropRatio = 1;

    public async Task<bool> CheckCamera(IDialogService dialogService, bool showAlertOnFailure = true)
    {
        try
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

            // Permission is requested at most once per call and then read again, since the
            // request's own result is not used.
            if (cameraStatus != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.Camera>();
                cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            }

            if (cameraStatus == PermissionStatus.Granted)
            {
                return true;
            }

            // With showAlertOnFailure false the caller gets false silently.
            if (showAlertOnFailure)
            {
                await dialogService.ShowAlertAsync(TmResources.No_Camera, TmResources.No_Camera_Available, TmResources.Ok);
            }

            return false;
        }
        catch (Exception ex)
        {
            // Any exception, including one from the permission API, is reported with a context
            // label and turns into false.
            var exceptionData = new Dictionary<string, object>() {{"Info", "Error in CheckCamera"}};
            logService.ReportError(ex, exceptionData);
            return false;
        }
    }

    public void SetDeletePathTempPictures(string path)
    {
        // Keeps the path up to and including "Temp" with no trailing slash: for "/a/Temp/x.jpg"
        // the index is 2 and Substring(0, 7) gives "/a/Temp". A path with no "/Temp/" segment, or
        // one starting with it at index 0, leaves the stored folder unchanged.
        var indexName = path.IndexOf("/Temp/", StringComparison.Ordinal);
        if (indexName > 0)
        {
            tempPathPictures = path.Substring(0, indexName + 5);
        }
    }

    public void DeletePathTempPictures()
    {
        try
        {
            if (!string.IsNullOrEmpty(tempPathPictures))
            {
                // Deletes the whole folder recursively, including any other files in it; failures
                // such as a missing folder are only logged.
                Directory.Delete(tempPathPictures, true);
            }
        }
        catch (Exception ex)
        {
            logService.ConsoleWriteLineDebug(ex);
        }
    }

    public async Task<FileResult?> TakePhoto(IDialogService dialogService)
    {
        try
        {
            var result = await CheckCamera(dialogService);
            if (!result)
            {
                return null;
            }

            FileResult? mediaFile = null;
            // The picker runs on the main thread and writes its result into the captured local,
            // which is read after the await.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // The title is built from the current UTC time formatted with the device's
                // culture.
                var connection = new MediaPickerOptions
                { 
                    Title = $"{DateTime.UtcNow}_brivano_image.jpg"
                };
                mediaFile = await MediaPicker.CapturePhotoAsync(connection);
            });

            if (mediaFile != null)
            {
                // Only captured photos record a temp folder; PickPhoto, ShootVideo and
                // PickVideoAsync leave it untouched.
                SetDeletePathTempPictures(mediaFile.FullPath);
            }

            return mediaFile;
        }
        catch (Exception ex)
        {
            var exceptionData = new Dictionary<string, object>() { { "Info", "Error in MediaHelper TakePhoto" } };
            logService.ReportError(ex, exceptionData);
            return null;
        }
    }

    public async Task<FileResult?> PickPhoto(IDialogService dialogService)
    {
        try
        {
            var result = await CheckPickPhoto(dialogService);
            if (!result)
            {
                return null;
            }

            FileResult? mediaFile = null;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                mediaFile = await MediaPicker.PickPhotoAsync();
            });
            
            return mediaFile;
        }
        catch (Exception ex)
        {
            var exceptionData = new Dictionary<string, object>() { { "Info", "Error in MediaHelper PickPhoto" } };
            logService.ReportError(ex, exceptionData);
            return null;
        }
    }

    public async Task<FileResult?> ShootVideo(IDialogService dialogService)
    {
        try
        {
            // Video capture reuses the camera check, which shows the no-camera alert on refusal.
            var result = await CheckCamera(dialogService);
            if (!result)
            {
                return null;
            }

            FileResult? mediaFile = null;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                mediaFile = await MediaPicker.CaptureVideoAsync();
            });

            return mediaFile;
        }
        catch (Exception ex)
        {
            var exceptionData = new Dictionary<string, object>() { { "Info", "Error in MediaHelper ShootVideo" } };
            logService.ReportError(ex, exceptionData);
            return null;
        }
    }

    public async Task<FileResult?> PickVideoAsync(IDialogService dialogService)
    {
        try
        {
            var result = await CheckPickVideo(dialogService);
            if (!result)
            {
                return null;
            }

            FileResult? mediaFile = null;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                mediaFile = await MediaPicker.PickVideoAsync();
            });

            return mediaFile;
        }
        catch (Exception ex)
        {
            var exceptionData = new Dictionary<string, object>() { { "Info", "Error in PickVideoAsync ShootVideo" } };
            logService.ReportError(ex, exceptionData);
            return null;
        }
    }

    private async Task<bool> CheckPickPhoto(IDialogService dialogService)
    {
        PermissionStatus photoStatus;

        // Android below API 30 asks for storage read access; every other platform except iOS 14
        // and later, including Android 30 and up, takes the Photos branch, since
        // IsIOSVersionAtLeast is false off iOS.
        var isAndroid30 = OperatingSystem.IsAndroidVersionAtLeast(30);

        if (OperatingSystem.IsAndroid() && !isAndroid30)
        {
            photoStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            // Limited and Restricted are kept as they are and not requested again; they are
            // handled below.
            if (photoStatus != PermissionStatus.Granted && photoStatus != PermissionStatus.Limited && photoStatus != PermissionStatus.Restricted)
            {
                await Permissions.RequestAsync<Permissions.StorageRead>();
                photoStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }
        }
        else if (!OperatingSystem.IsIOSVersionAtLeast(14))
        {
            photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            if (photoStatus != PermissionStatus.Granted && photoStatus != PermissionStatus.Limited && photoStatus != PermissionStatus.Restricted)
            {
                await Permissions.RequestAsync<Permissions.Photos>();
                photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            }
        }
        else
        {
            //ios 14  - no permission req needed
            return true;
        }

        // Partial access ends the pick: the user is asked whether to open settings and false is
        // returned either way.
        if (photoStatus == PermissionStatus.Limited || photoStatus == PermissionStatus.Restricted)
        {
            var result = await dialogService.ConfirmAsync(
                TmResources.To_Use_This_Function_You_Need_To_Give_The_App_Full_Access_To_Your_Images,
                BramezoGlobals.ApplicationTitle, TmResources.Yes, TmResources.No);
            // Settings open on the main thread without waiting, so the method returns before the
            // settings screen appears.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (result)
                {
                    AppInfo.Current.ShowSettingsUI();
                }
            });
            return false;
        }
        // Denied gets its own message but the same settings offer and false result.
        if (photoStatus == PermissionStatus.Denied)
        {
            var result = await dialogService.ConfirmAsync(
                TmResources.You_Have_Previously_Chosen_Not_To_Give_Us_Access_to_Your_Images_And_More,
                BramezoGlobals.ApplicationTitle, TmResources.Yes, TmResources.No);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (result)
                {
                    AppInfo.Current.ShowSettingsUI();
                }
            });
            return false;
        }

        // Any other status, such as Unknown, ends as false without a dialog.
        return photoStatus == PermissionStatus.Granted;
    }

    private async Task<bool> CheckPickVideo(IDialogService dialogService)
    {
        bool res;
        // Videos use Photos on iOS and storage read on every other platform, with no version split
        // and no Limited handling, so anything but Granted fails.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            if (photoStatus != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.Photos>();
                photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            }

            res = photoStatus == PermissionStatus.Granted;
        }
        else
        {
            var photoStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (photoStatus != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.StorageRead>();
                photoStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }

            res = photoStatus == PermissionStatus.Granted;
        }

        if (!res)
        {
            // Unlike photo picking, failure shows a plain alert with no settings offer.
            await dialogService.ShowAlertAsync(
                TmResources.Permission_Not_Granted_To_Videos,
                null!, TmResources.Ok);
        }

        return res;
    }
}
