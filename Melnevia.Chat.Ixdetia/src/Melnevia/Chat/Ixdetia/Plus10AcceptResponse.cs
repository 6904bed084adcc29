/*
 * Response payload with a Success flag, plus a Code and Message that also fulfil the
 * ITranslatableError contract.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

public class Plus10AcceptResponse : BasePayload, ITranslatableError
{
    public string Code { get; set; }
    public string Message { get; set; }
    public bool Success { get; set; }
}
