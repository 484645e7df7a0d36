/*
 * Dims the whole drawing area with translucent black except a centered square, then outlines that
 * square in white.
 */
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Views.PointShop
{
    class HolePaintDrawable : IDrawable
    {
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            float width = dirtyRect.Width;
            float height = dirtyRect.Height;

            float holeSize = width * 0.6f; // hole size is 60% of width
            // With width 100 and height 200, the square is 60 wide at (20, 70).
            var holeRectF = new RectF((width - holeSize) / 2, height / 2 - holeSize / 2, holeSize, holeSize);

            canvas.Alpha = 0.6f;
            canvas.FillColor = AppColors.BlackColor;
            // Cutting the clip before filling leaves the square undimmed.
            canvas.SubtractFromClip(holeRectF);
            canvas.FillRectangle(0, 0, dirtyRect.Width, dirtyRect.Height);

            canvas.StrokeColor = AppColors.WhiteColor;
            canvas.StrokeSize = 3;
            // Restores full opacity so the border is not dimmed.
            canvas.Alpha = 1f;
            canvas.DrawRectangle(holeRectF);
        }
    }
}
