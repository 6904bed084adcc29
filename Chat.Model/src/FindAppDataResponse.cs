/*
 * Response carrying one app-stored entity in an untyped envelope.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Messaging;

namespace Chat.Model;

public class FindAppDataResponse : BasePayloadWithError
{
    public GenericEnvelope<object> Data { get; set; } = new();

    public T? TypedData<T>() where T : class
    {
        // Round-trips the envelope through serialization so that D is read again as T.
        var serialized = GenericEnvelopeHelpers.Serialize(Data);
        return GenericEnvelopeHelpers
            .Deserialize<T>(serialized!)?.D;
    }
}
