/*
 * Messenger message whose string Value is a page name.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Maui.Messages;

public class TmScrollTabularPageToTopMessage : ValueChangedMessage<string>
{
    public TmScrollTabularPageToTopMessage(string pageName) : base(pageName) 
    {
    }
}
