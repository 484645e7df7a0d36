/*
 * Moves or fades a ScrollView on the main thread so that swapping its content looks like a page
 * transition. Each case awaits its animation before the method returns.
 */
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.Helpers;

public static class AnimationHelpers
{
    public static async Task<bool> FakeNavigate(ScrollView control, AnimationAction animationAction)
    {
        switch (animationAction)
        {
            case AnimationAction.SlideLeftToRight:
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // Slides the view right by its own width, which takes it fully off-screen;
                        // it stays there until something translates it back.
                        await control.TranslateTo(control.Width, 0, 150);
                    });
                    break;
                }
            case AnimationAction.SlideRightToLeft:
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await control.TranslateTo(-control.Width, 0, 150);
                    });
                    break;
                }
            case AnimationAction.FadeIn:
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // Hides the view at once and snaps it to the origin in 1 ms, so a view
                        // left off-screen by an earlier slide comes back in place before it fades
                        // in over 250 ms.
                        await control.FadeTo(0, 1);
                        await control.TranslateTo(0, 0, 1);
                        await control.FadeTo(1, 250);
                    });
                    break;
                }
            case AnimationAction.SlideBottomToUp:
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await control.TranslateTo(0, -control.Height, 150);
                    });
                    break;
                }
        }

        // Returns true in every case, including an action with no case, which plays no animation.
        return true;
    }
}
