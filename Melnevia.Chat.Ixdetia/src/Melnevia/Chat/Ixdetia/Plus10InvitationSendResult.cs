/*
 * Send-result payload that pairs an EmailSent flag with an error Code and Message for
 * ITranslatableError.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

public class Plus10InvitationSendResult : BasePayload, ITranslatableError
{
    /// <summary>
    /// EmailSent is a public field rather than a property, and it starts as false.
    /// </summary>
    public bool EmailSent = false;
    public string Code { get; set; }
    public string Message { get; set; }
}
