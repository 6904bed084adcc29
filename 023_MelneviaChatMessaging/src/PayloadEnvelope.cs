using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Messaging.Json;
using System.Text.Json;

namespace Melnevia.Chat.Messaging
{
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
