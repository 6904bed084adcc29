using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Messaging.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Melnevia.Chat.Messaging
{
    /// <summary>
    /// Read and written by the envelope converter under any options, so a payload that carries an
    /// envelope keeps its D through a JSON round trip.
    /// </summary>
    [JsonConverter(typeof(EnvelopeTypeConverter<PayloadEnvelope, IPayload>))]
    public class PayloadEnvelope : GenericEnvelope<IPayload>
    {
        /// <summary>
        /// Needed by the converter's new() constraint; assigning null leaves TypeName null.
        /// </summary>
        public PayloadEnvelope()
        {
            D = null;
        }
        
        public PayloadEnvelope(IPayload data = null)
        {
            D = data;
        }

        public static PayloadEnvelope Deserialize(string data)
        {            
            return GenericEnvelopeHelpers.Deserialize<PayloadEnvelope, IPayload>(data);
        }
    }
}
