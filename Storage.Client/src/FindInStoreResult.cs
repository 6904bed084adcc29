/*
 * Result that holds untyped data in an envelope. TypedData serializes that envelope and
 * deserializes it again, either as T or as an untyped object.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Messaging;

namespace Storage.Client;

public class FindInStoreResult : BasePayloadWithError {
    public GenericEnvelope<object> Data { get; set; } = new();

    /// <summary>
    /// Returns null when deserialization yields no envelope, through the null-conditional access to
    /// D.
    /// </summary>
    public T? TypedData<T>() where T : class {
        var serialized = GenericEnvelopeHelpers.Serialize(Data);
        return GenericEnvelopeHelpers
            .Deserialize<T>(serialized!)?.D;
    }
    public object? TypedData() {
        var serialized = GenericEnvelopeHelpers.Serialize(Data);
        return PayloadEnvelope.Deserialize(serialized!)?.D;
    }
}
