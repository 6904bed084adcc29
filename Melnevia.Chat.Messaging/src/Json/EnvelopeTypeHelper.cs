/*
 * Builds new serializer options on each call by copying the resolver's shared options and adding
 * the envelope converter for the given envelope and payload types.
 */
using Melnevia.Chat.Common;
using System.Text.Json;

namespace Melnevia.Chat.Messaging.Json
{
    public static class EnvelopeTypeHelper
    {        
        public static JsonSerializerOptions CustomizedSerializerOptions<TPe, U>()
            where TPe : IPayloadEnvelope<U>, new()
        {
            return new JsonSerializerOptions(TypeResolverSingleton.Resolver.Options)
            {
                Converters = { new EnvelopeTypeConverter<TPe, U>() }
            };
        }
    }
}
