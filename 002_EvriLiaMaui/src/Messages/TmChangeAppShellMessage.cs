/*
 * Messenger message whose string Value is a shell name.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Maui.Messages;
public class TmChangeAppShellMessage : ValueChangedMessage<string>
{
    public TmChangeAppShellMessage(string shellName) : base(shellName)
    {
    }
}
