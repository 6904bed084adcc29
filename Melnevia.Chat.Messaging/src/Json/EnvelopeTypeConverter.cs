/*
 * Reads and writes an envelope as a JSON object with Token, TypeName and D, where D is written by
 * its runtime type and read back as the type the resolver finds for TypeName.
 */
using Melnevia.Chat.Common;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Melnevia.Chat.Messaging.Json
{
    public class EnvelopeTypeConverter<T,U> : JsonConverter<T> where T : IPayloadEnvelope<U>, new()
    {
        public override bool CanConvert(Type typeToConvert)
        {
            // Accepts only PayloadEnvelope as the target type, whatever T is.
            return typeof(PayloadEnvelope).Equals(typeToConvert);
        }

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            T env = new();
            // Kept local: the envelope's TypeName is set again by the D setter, from the payload's
            // runtime type.
            string D_Type = string.Empty;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    var propertyName = reader.GetString();
                    // Moves the reader from the property name onto its value.
                    reader.Read();

                    switch (propertyName)
                    {
                        case "Token":
                            env.Token = reader.GetString() ?? string.Empty;
                            break;
                        case "TypeName":
                            D_Type = reader.GetString() ?? string.Empty;
                            break;
                        case "D":
                            // TypeName must come before D in the JSON; Write emits them in that
                            // order, so this converter's own output reads back.
                            if (string.IsNullOrWhiteSpace(D_Type))
                                throw new InvalidOperationException("Type name is empty. Should be set before D property.");
                            var type = TypeResolverSingleton.Resolver.Resolve(D_Type);
                            if(type != null)
                            {
                                // Passes the same options on, so types inside the payload are
                                // handled with the same converters.
                                var payload = JsonSerializer.Deserialize(ref reader, type, options);             
                                env.D = (U)payload;
                            }
                            else
                            {
                                throw new NotImplementedException($"Failed to consume payload of type {D_Type}");
                            }
                            break;
                        default:
                            continue;
                    }
                }
            }

            return env;
        }        

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            writer.WriteString("Token", value.Token);
            writer.WriteString("TypeName", value.TypeName);

            writer.WritePropertyName("D");
            // Serializing by D's runtime type rather than U writes all of the payload's own
            // properties, not only those U declares.
            JsonSerializer.Serialize(writer, value.D, value.D.GetType(), options);
            
            writer.WriteEndObject();
        }
    }  
}
