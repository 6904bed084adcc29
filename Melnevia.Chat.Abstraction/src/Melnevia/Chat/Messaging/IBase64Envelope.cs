/*
 * Stores a payload with Set and reads it back as a typed payload with Get, alongside a string
 * property D.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Messaging;

public interface IBase64Envelope
{
    string D { get; set; }
    T Get<T>() where T : IPayload;
    void Set(IPayload data);
}
