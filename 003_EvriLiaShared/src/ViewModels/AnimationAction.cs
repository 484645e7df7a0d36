/*
 * Transition kinds numbered 0 to 3; each Slide member aliases Back, Forward or Up and compares
 * equal to it.
 */
namespace EvriLia.Shared.ViewModels;

public enum AnimationAction
{
    Back,
    Forward,
    FadeIn,
    Up,
    SlideLeftToRight = Back,
    SlideRightToLeft = Forward,
    SlideBottomToUp = Up
}
