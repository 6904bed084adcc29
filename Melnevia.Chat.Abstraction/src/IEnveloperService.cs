/*
 * Packs a payload into a Base64 envelope and reads a payload back from an envelope string.
 */
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Abstraction;

public interface IEnveloperService
{
    IBase64Envelope GetEnvelope(IPayload data);
    T? GetDataFromEnvelope<T>(string envelope) where T : IPayload;
}
