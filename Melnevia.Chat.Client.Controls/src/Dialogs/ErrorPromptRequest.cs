/*
 * Payload holding an error message and its details as two settable strings.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public class ErrorPromptRequest: BasePayload
{
	public string Message { get; set; }

	public string Details { get; set; }
}
