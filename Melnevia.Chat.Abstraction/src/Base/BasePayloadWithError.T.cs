/*
 * Payload carrying a value plus an error Code and Message, which ErrorHelper.GetError copies from
 * such a payload.
 */
namespace Melnevia.Chat.Abstraction.Base;
using Payloads;

public class BasePayloadWithError<T> : BasePayload<T>, IPayloadWithError
{
    public BasePayloadWithError() { }

    public BasePayloadWithError(T data) : base(data)
    {
    }

    public string? Code { get; set; }
    public string? Message { get; set; }
}
