/*
 * Messenger message whose string Value is the pushType passed in.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Maui.Messages;

public class TmBackgroundDownloadDoneMessage : ValueChangedMessage<string>
{
    public TmBackgroundDownloadDoneMessage(string pushType) : base(pushType) 
    {
    }
}
