/*
 * Wraps an exception thrown while an action runs, keeping the application and action identity and
 * the payload being handled.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;

public class RunActionException : MelneviaException
{
    /// <summary>
    /// The message reads "Notes(42) - Save" for application name Notes, id 42 and action Save.
    /// </summary>
    public RunActionException(string applicationId, string applicationName, string actionName, Exception exception, IPayload data) : base($"{applicationName}({applicationId}) - {actionName}", exception)
    {
        ApplicationId = applicationId;
        ApplicationName = applicationName;
        ActionName = actionName;
        D = data;
    }
    
    public string ApplicationId { get; }
    public string ApplicationName { get; }
    public string ActionName { get; }
    public IPayload D { get; }
}
