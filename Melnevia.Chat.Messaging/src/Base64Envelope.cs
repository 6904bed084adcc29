/*
 * Packs a payload into a transportable string and back: Set wraps it in a PayloadEnvelope,
 * serializes that to JSON and Base64-encodes the UTF-8 bytes into D, and Get undoes each step in
 * reverse order.
 */
using Melnevia.Chat.Abstraction;
using System;
using System.Text;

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
            var env = new PayloadEnvelope(data);
            var efs = GenericEnvelopeHelpers.Serialize(env);
            var bytes = Encoding.UTF8.GetBytes(efs);
            D = Convert.ToBase64String(bytes);
        }

        public T Get<T>() where T : IPayload
        {
            var json = Encoding.UTF8.GetString(
                Convert.FromBase64String(D));
            var env = PayloadEnvelope.Deserialize(json);
            // The cast throws InvalidCastException if the decoded payload is not a T.
            return (T)env.D;
        }
    }

}
