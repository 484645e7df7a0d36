/*
 * Messenger message that carries a TmAppShellNavigateData in its inherited Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using EvriLia.Maui.Views;

namespace EvriLia.Maui.Messages;
public class TmAppShellNavigateMessage : ValueChangedMessage<TmAppShellNavigateData>
{
    public TmAppShellNavigateMessage(TmAppShellNavigateData navData) : base(navData)
    {
    }
}
