/*
 * Serializes and deserializes envelopes with options that EnvelopeTypeHelper builds on each call,
 * adding the envelope converter for the given envelope and payload types; the overloads differ
 * only in which type arguments they pass on.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Common;
using Melnevia.Chat.Messaging.Json;
using System.Text.Json;

namespace Melnevia.Chat.Messaging
{
    public static class GenericEnvelopeHelpers
    {
        public static string Serialize(this PayloadEnvelope data)
        {
            return Serialize<PayloadEnvelope, IPayload>(data);
        }

        public static string Serialize<T>(this GenericEnvelope<T> data) where T : class
        {
            return Serialize<GenericEnvelope<T>, T>(data);
        }

        public static string Serialize<X, T>(object data) where X : IPayloadEnvelope<T>, new()
        {
            var serializerOptions = EnvelopeTypeHelper.CustomizedSerializerOptions<X, T>();
            // Serializes by the runtime type of data, so a subclass such as PayloadEnvelope is
            // written as itself and not as the declared type.
            return SerializationHelper.Serialize(data, data.GetType(), serializerOptions);
        }        

        public static GenericEnvelope<TP> Deserialize<TP>(string data) where TP : class
        {
            var ops = EnvelopeTypeHelper.CustomizedSerializerOptions<GenericEnvelope<TP>, TP>();
            var env = SerializationHelper.Deserialize<GenericEnvelope<TP>>(data, ops);
            return env;
        }

        /// <summary>
        /// PayloadEnvelope.Deserialize calls this with PayloadEnvelope and IPayload.
        /// </summary>
        public static TPe Deserialize<TPe, U>(string data) where TPe : IPayloadEnvelope<U>, new()
        {
            var serializerOptions = EnvelopeTypeHelper.CustomizedSerializerOptions<TPe, U>();
            var env = SerializationHelper.Deserialize<TPe>(data, serializerOptions);
            return env;
        }
    }
}
