/*
 * Carries one touch report: the pointer id, the action type, the location as a Point, and whether
 * the pointer is still in contact. The values are set only in the constructor.
 */
using Microsoft.Maui.Graphics;

namespace EvriLia.Maui.Helpers.TouchTracking;

public class TouchActionEventArgs : EventArgs
{
    public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
    {
        Id = id;
        Type = type;
        Location = location;
        IsInContact = isInContact;
    }

    public long Id { private set; get; }

    public TouchActionType Type { private set; get; }

    public Point Location { private set; get; }

    public bool IsInContact { private set; get; }
}
