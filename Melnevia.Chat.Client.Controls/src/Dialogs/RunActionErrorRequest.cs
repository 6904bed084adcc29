/*
 * Payload describing a failed action run, filled by copying fields from a RunActionException or
 * left with empty-string defaults.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public class RunActionErrorRequest: BasePayload<IPayload>
{
	public string Action { get; set; } = "";

	public string App { get; set; } = "";

	/// <summary>
	/// Private setters mean only this class sets these, through the exception-based constructor.
	/// </summary>
	public string AppId { get; private set; } = "";

	public string ActionExceptionMessage { get; private set; } = "";

	public RunActionErrorRequest() { }

	public RunActionErrorRequest(RunActionException actionException)
	{
		D = actionException.D;
		Action = actionException.ActionName;
		App = actionException.ApplicationName;
		AppId = actionException.ApplicationId;
		// An absent inner exception yields an empty string rather than null.
		ActionExceptionMessage = actionException?.InnerException?.Message ?? "";
	}
}
