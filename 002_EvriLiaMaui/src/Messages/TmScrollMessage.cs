/*
 * Messenger message that carries a ScrollInstruction, which names a target view and holds flags
 * for scrolling to the top and for animating.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Maui.Messages;

public class TmScrollMessage : ValueChangedMessage<ScrollInstruction>
{
    public TmScrollMessage(ScrollInstruction mess) : base(mess) 
    { }
}

public class ScrollInstruction
{
    public string ViewName { get; set; } = "";
    public bool ScrollTop { get; set; }
    public bool ScrollAnimate { get; set; }
}
