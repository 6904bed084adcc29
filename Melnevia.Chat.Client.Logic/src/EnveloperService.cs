/*
 * Converts payloads to and from Base64Envelope: GetEnvelope stores a payload in a new envelope,
 * and GetDataFromEnvelope puts a received string in its D field and reads it back as T.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Logic
{
    internal class EnveloperService : IEnveloperService
    {
        public T GetDataFromEnvelope<T>(string envelope) where T : IPayload
        {
            var envelopeObj = new Base64Envelope
            {
                D = envelope
            };
            return envelopeObj.Get<T>();
        }

        public IBase64Envelope GetEnvelope(IPayload data)
        {
            var envelopeObj = new Base64Envelope();
            envelopeObj.Set(data);
            return envelopeObj;
        }
    }
}
