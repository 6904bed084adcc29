using System.Text.Json;
using System.Text.Json.Serialization;
using Melnevia.Chat.Common;
namespace Melnevia.Chat.Messaging.Json;

/// <summary>
/// Json converter for a complex envelope type
/// Not really useful for Rabbit messaging because Rabbit understands polymorphism
/// but it can be useful for scenarios where the serializer must be customized for
/// a specific type for a specific context. e.g. in scripting.
/// </summary>
/// <typeparam name="T"> Parent envelope </typeparam>
/// <typeparam name="U"> Type of the payload </typeparam>
public class EnvelopeTypeConverter<T, U>: JsonConverter<T>
	where T: IPayloadEnvelope<U>, new()
{
	/// <summary>
	/// Because this is a <b>Generic</b> envelope, this method will always return <b>True</b> if the typeToConvert is the same as the PayloadEnvelope.
	/// </summary>
	/// <param name="typeToConvert"> Type to convert </param>
	/// <returns> Always <b>True</b> if the typeToConvert is the same as the PayloadEnvelope. </returns>
	public override bool CanConvert(Type typeToConvert)
		=> typeof(PayloadEnvelope)==typeToConvert;

	/// <summary>
	/// Reads the object from the JSON reader.
	/// </summary>
	/// <param name="reader"> Reader to read from </param>
	/// <param name="typeToConvert"> Compile time type of the object to convert </param>
	/// <param name="options"> Options to use when serializing </param>
	/// <returns>
	/// The object read from the JSON reader.
	/// </returns>
	/// <remarks>
	/// The Reader must match propert name same as the serializer used by this converter.
	/// </remarks>
	public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		// A fresh envelope is built with the parameterless constructor that the new() constraint
		// requires.
		var result = new T();
		string typename = "";
		// Read an object.
		while(reader.Read())
		{
			// Exit the loop when we reach the end of the object.
			if(reader.TokenType==JsonTokenType.EndObject) {
				break;
			}
			if(reader.TokenType==JsonTokenType.PropertyName) {
				var property = reader.GetString();
				reader.Read();       // Move to the value.
				switch(property) {
				case "Token":
					result.Token = reader.GetString()??string.Empty;
					break;

				case "TypeName":
					typename = reader.GetString()??string.Empty;
					break;

				case "D":
				// TypeName must come before D in the JSON; the payload type cannot be resolved
				// otherwise, so reordering the written properties would break reading.
				if(string.IsNullOrWhiteSpace(typename)) {
					throw new InvalidOperationException("Type name is empty. Should be set before D property.");
				}

				// The name is looked up through the shared resolver, so both sides must register
				// the same names.
				var type = TypeResolverSingleton.Resolver.Resolve(typename);
				if(type is not null) {
					var data = JsonSerializer.Deserialize(ref reader, type, options);
						// The cast throws if the resolved type is not assignable to U.
						result.D= (U?)data;
				} else throw new NotImplementedException($"Failed to consume payload of type {typename}");
					break;

				// Unknown properties are skipped by name only; their values are not consumed here.
				default:
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Write the object to the JSON writer.
	/// </summary>
	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WriteStartObject();
		writer.WriteString("Token", value.Token);
		// TypeName is written before D to match the order Read depends on.
		writer.WriteString("TypeName", value.TypeName);
		writer.WritePropertyName("D");
		// The runtime type is used so a derived payload's own properties are written, not just
		// those of U; a null payload throws here.
		JsonSerializer.Serialize(writer, (object?)value.D, value.D!.GetType(), options);
		writer.WriteEndObject();
	}

}
