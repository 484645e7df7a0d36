/*
 * Opens the Google store link on Android and the Apple link elsewhere; does nothing when either
 * settings object is null.
 */
using EvriLia.Shared;

namespace EvriLia.Maui.Services;

public class OpenAppStore
{
    public void GotoAppStore()
    {
        if (BramezoGlobals.AppSettings != null && BramezoGlobals.AppSettings.AppStore != null)
        {
            Launcher.OpenAsync(DeviceInfo.Platform == DevicePlatform.Android
                ? new Uri(BramezoGlobals.AppSettings.AppStore.GoogleUrl)
                : new Uri(BramezoGlobals.AppSettings.AppStore.AppleUrl));
        }
    }
}
