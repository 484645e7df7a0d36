/*
 * Declares the touch event handler signature and the six touch action kinds.
 */
namespace EvriLia.Maui.Helpers.TouchTracking;

public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

public enum TouchActionType {
    Entered,
    Pressed,
    Moved,
    Released,
    Exited,
    Cancelled
}
