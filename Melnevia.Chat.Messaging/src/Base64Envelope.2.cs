/*
 * Carries a payload as text: Set wraps it in a PayloadEnvelope, serializes that and stores the
 * UTF-8 bytes as Base64 in D, and Get reverses those steps.
 */
using System;
using System.Text;
using System.Text.Json;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Messaging
{
    public class Base64Envelope : IBase64Envelope
    {
        public Base64Envelope()
        {
        }

        public Base64Envelope(IPayload payload)
        {
            Set(payload);
        }

        public string D { get; set; }

        public void Set(IPayload data)
        {
            var envelope = new PayloadEnvelope(data);
            var serialized = GenericEnvelopeHelpers.Serialize(envelope);
            D = Convert.ToBase64String(Encoding.UTF8.GetBytes(serialized));
        }

        public T Get<T>() where T : IPayload
        {
            // D is null after the parameterless constructor until Set runs or D is assigned, and
            // Convert.FromBase64String throws on null or non-Base64 text.
            var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(D));
            var envelope = PayloadEnvelope.Deserialize(decoded);
            // Casting through object lets any T be requested, but a payload of another type fails
            // with InvalidCastException at runtime.
            return (T)(object)envelope.D;
        }
    }
}
