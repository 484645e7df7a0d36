#if ANDROID
using Android.Content.PM;
#endif


namespace EvriLia.Maui.Services;
/// <summary>
/// Locks the current activity's orientation.
/// </summary>
public class SetOrientationService : ISetOrientationService
{
    /// <summary>
    /// Does nothing when there is no current activity yet.
    /// </summary>
    public void OnlyLandscape()
    {
#if ANDROID
        var activityService = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activityService != null)
        {
            activityService.RequestedOrientation = ScreenOrientation.Landscape;
        }
#endif

    }

    public void OnlyPortrait()
    {
#if ANDROID
        var activityService = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activityService != null)
        {
            activityService.RequestedOrientation = ScreenOrientation.Portrait;
        }
#endif
    }

    private void PortraitAndLandscape()
    {
#if ANDROID
        _ = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
#endif
    }

    void ISetOrientationService.PortraitAndLandscape()
    {
        PortraitAndLandscape();
    }
}
