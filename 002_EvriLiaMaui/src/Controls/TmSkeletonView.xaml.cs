/*
 * Shows a gray placeholder box whose opacity pulses between 1 and 0.3 while it is visible. The
 * constructor builds two opacity ramps, and each change of IsVisible either joins them into one
 * repeating parent animation or stops it by its key.
 */
using Microsoft.Maui.ApplicationModel;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.Controls;

public partial class TmSkeletonView : BoxView
{
    private const string SkeletonAnimationKey = nameof(SkeletonAnimationKey);
    private const double MinOpacity = .3;
    private const double MaxOpacity = 1;

    private readonly Animation fadeDownAnimation;
    private readonly Animation fadeUpAnimation;
    private readonly Animation parentAnimation;

    public TmSkeletonView()
    {
        InitializeComponent();

        Color = AppColors.Gray400Color;

        parentAnimation = new();

        // Moves Opacity from 1 down to 0.3, and the next ramp brings it back up, so each cycle
        // fades out and then in.
        fadeUpAnimation = new Animation(v => Opacity = v, MaxOpacity, MinOpacity);

        fadeDownAnimation = new Animation(v => Opacity = v, MinOpacity, MaxOpacity);
    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == IsVisibleProperty.PropertyName)
        {
            if (IsVisible)
            {
                parentAnimation.Add(0, 0.5, fadeUpAnimation);
                parentAnimation.Add(0.5, 1, fadeDownAnimation);
                // Each ramp fills one half of the 2000 ms cycle, so it runs for 1000 ms, and the
                // cycle repeats until it is aborted; when it ends, opacity is set back to 1.
                parentAnimation.Commit(this, SkeletonAnimationKey, rate: 30, length: 2000, easing: Easing.Linear, finished: (_, _) => Opacity = MaxOpacity, repeat: () => true);
            }
            else
            {
                this.AbortAnimation(SkeletonAnimationKey);
            }
        }
    }
}
