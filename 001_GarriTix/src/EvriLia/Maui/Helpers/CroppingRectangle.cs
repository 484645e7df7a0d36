/*
 * Sets the starting crop rectangle of a bitmap. A non-empty selection is used as given. Otherwise
 * the largest rectangle of the requested ratio is centred in maxRect.
 */
using SkiaSharp;

namespace EvriLia.Maui.Helpers
{
    // Initial crop of a bitmap: a given selection, else the largest centred rectangle of the aspect ratio.
    public class CroppingRectangle
    {
        public CroppingRectangle(SKRect maxRect, float? aspectRatio = null, bool isNewImage = true, SKRect rectSelected = default)
        {
            if (!rectSelected.IsEmpty)
            {
                Rect = rectSelected;
                return;
            }

            float width = maxRect.Width, height = maxRect.Height;
            // A null or non-positive ratio keeps all of maxRect. Example: 400×300 with ratio 1
            // gives 400/300 > 1, so the width becomes 300, and the 300×300 rectangle sits 50 in
            // from the left.
            if (aspectRatio > 0)
            {
                if (width / height > aspectRatio.Value)
                    width = height * aspectRatio.Value;
                else
                    height = width / aspectRatio.Value;
            }
            Rect = SKRect.Create(maxRect.Left + (maxRect.Width - width) / 2, maxRect.Top + (maxRect.Height - height) / 2, width, height);
        }

        public SKRect Rect { get; set; }
    }
}
