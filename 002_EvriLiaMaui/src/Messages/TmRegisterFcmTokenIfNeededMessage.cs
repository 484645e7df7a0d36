/*
 * Messenger message that carries a token string as its Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Maui.Messages;

public class TmRegisterFcmTokenIfNeededMessage : ValueChangedMessage<string>
{
    public TmRegisterFcmTokenIfNeededMessage(string token) : base(token) 
    {
    }
}
