/*
 * Email sign-in request and its response, which starts in the Failed state.
 */
namespace Melnevia.Chat.Abstraction.Payloads;
using Base;

public class SignInRequest : BasePayload
{
    public string Email { get; set; }
}

public class SignInResponse : BasePayload, ITranslatableError
{
    /// <summary>
    /// OK and Error are aliases that equal Success and Failed.
    /// </summary>
    public enum Status {Success, Failed, OK = Success, Error = Failed }
    
    public Status State { get; set; } = Status.Failed;
    public string Code { get; set; }
    public string Message { get; set; }
}
