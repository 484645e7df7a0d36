/*
 * Messenger message wrapping a bool, read back through its Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Shared.Messages;
public class TsAppSleepMessage : ValueChangedMessage<bool>
{
	public TsAppSleepMessage(bool isRunning)
			: base(isRunning)
	{
	}

}
