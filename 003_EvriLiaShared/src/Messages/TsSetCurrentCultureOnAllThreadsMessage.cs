/*
 * Messenger message wrapping a culture string, read back through its Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Shared.Messages;
public class TsSetCurrentCultureOnAllThreadsMessage : ValueChangedMessage<string>
{
	public TsSetCurrentCultureOnAllThreadsMessage(string culture)
			: base(culture)
	{
	}
}
