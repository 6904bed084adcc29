/*
 * Carries a failed action into the RunActionError dialog; the exception constructor copies its
 * payload, action and application names and application id, which the dialog uses to choose the
 * app's translator.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Client.Controls.Dialogs;

public class RunActionErrorRequest : BasePayload<IPayload>
{
    public string Action { get; set; } = string.Empty;
    public string App { get; set; } = string.Empty;
    public string AppId { get; private set; } = string.Empty;
    
    public string ActionExceptionMessage { get; private set; } = string.Empty;

    public RunActionErrorRequest() { }

    public RunActionErrorRequest(RunActionException actionException)
    {
        D = actionException.D;
        Action = actionException.ActionName;
        App = actionException.ApplicationName;
        AppId = actionException.ApplicationId;
        // Empty when there is no inner exception or message.
        ActionExceptionMessage = actionException?.InnerException?.Message ?? "";
        
    }
}
