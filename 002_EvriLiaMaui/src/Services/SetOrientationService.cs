using Android.Content.PM;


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
        var activityService = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activityService != null)
        {
            activityService.RequestedOrientation = ScreenOrientation.Landscape;
        }

    }

    public void OnlyPortrait()
    {
        var activityService = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activityService != null)
        {
            activityService.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }

    private void PortraitAndLandscape()
    {
        _ = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
    }

    void ISetOrientationService.PortraitAndLandscape()
    {
        PortraitAndLandscape();
    }
}
