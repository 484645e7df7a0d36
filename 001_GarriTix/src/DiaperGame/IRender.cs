/*
 * Contract for objects that draw themselves onto a MAUI ICanvas within the given bounds.
 */
using Microsoft.Maui.Graphics;

namespace GarriTix.DiaperGame
{
    public interface IRender
    {
        void Render(ICanvas canvas, RectF dimensions);
    }
}
