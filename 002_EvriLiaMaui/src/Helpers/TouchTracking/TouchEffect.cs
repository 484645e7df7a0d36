/*
 * Abstract routing effect base for touch tracking; it adds no members of its own.
 */
namespace EvriLia.Maui.Helpers.TouchTracking;

public abstract class TouchEffect : RoutingEffect
{
    protected TouchEffect()
    {
    }
}
