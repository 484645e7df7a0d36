/*
 * Messenger message that carries a BackendStatus as its Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using EvriLia.Shared.Models;

namespace EvriLia.Maui.Messages;

public class TmServerStatusUpdateMessage : ValueChangedMessage<BackendStatus>
{
    public TmServerStatusUpdateMessage(BackendStatus status) : base(status) 
    {
    }
}
