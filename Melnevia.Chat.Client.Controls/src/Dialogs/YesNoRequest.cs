/*
 * Payload for a yes/no prompt carrying a label, an application id and a YesAction string.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public class YesNoRequest: BasePayload
{
	public string Label { get; set; }

	public string ApplicationId { get; set; }

	public string YesAction { get; set; }

}
