/*
 * Pairs a property D of the generic type with a token and a type name.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Messaging;

public interface IPayloadEnvelope<T>
{
    string Token { get; set; }
    T D { get; set; }

    string TypeName { get; set; }
}
