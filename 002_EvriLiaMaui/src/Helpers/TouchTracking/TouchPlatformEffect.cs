namespace EvriLia.Maui.Helpers.TouchTracking;

// Platform side of TouchEffect; without a native view here it attaches nothing.
public class TouchPlatformEffect : Microsoft.Maui.Controls.Platform.PlatformEffect
{
    protected override void OnAttached()
    {
    }

    protected override void OnDetached()
    {
    }
}
