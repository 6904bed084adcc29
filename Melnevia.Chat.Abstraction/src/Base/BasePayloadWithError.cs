/*
 * Payload with only an error Code and Message, both null until an error is set.
 */
namespace Melnevia.Chat.Abstraction.Base;
using Payloads;

public class BasePayloadWithError : BasePayload, IPayloadWithError
{
    public string? Code { get; set; }
    public string? Message { get; set; }
}
