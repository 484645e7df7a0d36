/*
 * Messenger message wrapping a status string, read back through its Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace EvriLia.Shared.Messages;
public class TsActivitySpinnerStatusMessage : ValueChangedMessage<string>
{
	public TsActivitySpinnerStatusMessage(string status)
			: base(status)
	{
	}
}
