/*
 * Messenger message wrapping a bool, read back through its Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Shared.Messages;


public class TsActivitySpinnerMessage : ValueChangedMessage<bool>
{
	public TsActivitySpinnerMessage(bool isRunning)
			: base(isRunning)
	{
	}
}
