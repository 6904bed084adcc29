/*
 * Moves payloads to and from a Base64Envelope string, and the service reads a string back as T.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Logic
{
    internal class EnveloperService : IEnveloperService
    {
        public T GetDataFromEnvelope<T>(string envelope) where T : IPayload
        {
            var e = new Base64Envelope { D = envelope };
            return e.Get<T>();
        }

        public IBase64Envelope GetEnvelope(IPayload data)
        {
            // The envelope is filled by Set and is only then returned.
            var envelope = new Base64Envelope();
            envelope.Set(data);

            return envelope;
        }
    }
}
