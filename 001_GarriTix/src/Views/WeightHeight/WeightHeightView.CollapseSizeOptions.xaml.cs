/*
 * Hides the size prompt and its options container together as one step.
 */
using GarriTix.ViewModels.WeightHeight;
using Microsoft.Maui.Platform;
using SkiaSharp;
using EvriLia.Maui.Views;
using GarriTix.Themes;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightView : BaseContentPage
{
    /// <summary>
    /// Calling this again changes nothing, since each call only sets both IsVisible flags to false.
    /// </summary>
    private void CollapseSizeOptions()
    {

        SizePrompt.IsVisible = false;
        SizeOptionsContainer.IsVisible = false;
    }
}
