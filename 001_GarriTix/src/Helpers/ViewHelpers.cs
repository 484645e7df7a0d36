/*
 * Computes a view's position in its root's coordinates by adding the X, Y and left and top margins
 * of the view and of each View ancestor, then returns integer bounds with an optional vertical
 * offset.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GarriTix.Helpers
{
    public static class ViewHelpers
    {
        public static Rect GetAbsoluteBounds(this View element, int offsetY = 0)
        {

            var parent = element as Element;
            var absoluteX = element.X + element.Margin.Left;
            var absoluteY = element.Y + element.Margin.Top;

            // Ancestors that are not Views are walked past but add nothing to the position.
            while (parent.Parent != null)
            {
                parent = parent.Parent;

                if (parent is View parentView)
                {
                    absoluteX += parentView.X + parentView.Margin.Left;
                    absoluteY += parentView.Y + parentView.Margin.Top;
                }
            }

            // Each part is truncated toward zero, so an X of 10.7 becomes 10; offsetY is added
            // after truncation.
            return new Rect((int)absoluteX,
                            (int)absoluteY + offsetY,
                            (int)element.Width,
                            (int)element.Height);

        }
    }
}
