using System.Text.Json;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Common;
namespace Melnevia.Chat.Messaging;

/// <summary>
/// Represents a generic message envelope that contains a payload of type T.
/// </summary>
/// <typeparam name="T"> The type of the payload contained in the envelope. </typeparam>
public class GenericEnvelope<T>: IPayloadEnvelope<T> where T: class
{
	/// <summary>
	/// The payload is stored untyped so the getter can return null when the stored object is not a
	/// T, rather than throwing.
	/// </summary>
	private object? _d;
	/// <summary>
	/// Gets or sets the token of the envelope.
	/// </summary>
	public string? Token { get; set; } = null;
	public GenericEnvelope() {}
	/// <summary>
	/// Assigning through D records the payload's type name at construction.
	/// </summary>
	public GenericEnvelope(T? d) { D = d; }

	/// <summary>
	/// Gets or sets the type name of the payload, for resolve purpose.
	/// </summary>
	public string? TypeName { get; set; }

	/// <summary>
	/// Gets or sets the payload of the envelope.
	/// </summary>
	public T? D
	{
		// A stored value of another type reads back as null here.
		get => _d as T;
		set
		{
			// The type name is only filled in when empty, so a name already set is kept even if a
			// payload of a different type is assigned later.
			_d=value;

			// And use the resolver to get the type name of the payload
			if (string.IsNullOrEmpty(TypeName))
				TypeName = value==null? null:
					TypeResolverSingleton.Resolver.GetTypeName(value.GetType());
		}
	}

}

public static class GenericEnvelopeHelpers
{
	/// <summary>
	/// An untyped envelope is serialized with IPayload as its payload type so the converter for
	/// PayloadEnvelope is registered.
	/// </summary>
	public static string Serialize(this PayloadEnvelope data)
		=> Serialize<PayloadEnvelope, IPayload>(data);

	public static string Serialize<T>(this GenericEnvelope<T> data)
		where T: class
		=> Serialize<GenericEnvelope<T>, T>(data);

	/// <summary>
	/// Serialize the object to a string
	/// </summary>
	/// <param name="data"> The object to serialize </param>
	/// <typeparam name="X">
	/// The type of the object to serialize </typeparam>
	/// <remarks>
	/// This helper methods help a lot compared to say SerializationHelper.Serialize
	/// because it will add the type converter to the JsonSerializerOptions.
	/// </remarks>
	public static string Serialize<X, T>(object data)
		where X: IPayloadEnvelope<T>, new()
		=> SerializationHelper.Serialize(data, data.GetType(), Json.EnvelopeTypeHelper.CustomizedSerializerOptions<X, T>());

	/// <summary>
	/// Deserialize the object from a string
	/// </summary>
	/// <param name="data"> The string to deserialize </param>
	/// <typeparam name="TP">
	/// The type consumed by the envelope </typeparam>
	/// <returns>
	/// The deserialized object (TP)
	/// </returns>
	/// <remarks>
	/// This helper method help a lot compared to say SerializationHelper.Deserialize
	/// because it will add the type converter to the JsonSerializerOptions.
	/// </remarks>
	public static GenericEnvelope<TP> Deserialize<TP>(string data)
		where TP: class
	{
		// New options are built on every call, each holding a fresh envelope converter.
		var opts = Json.EnvelopeTypeHelper.CustomizedSerializerOptions<GenericEnvelope<TP>, TP>();
		return SerializationHelper.Deserialize<GenericEnvelope<TP>>(data, opts);
	}

	/// <summary>
	/// Deserialize the object from a string
	/// </summary>
	/// <param name="data"> The string to deserialize </param>
	/// <typeparam name="TPe"> The type of the envelope </typeparam>
	/// <typeparam name="U">
	/// The type consumed by the envelope </typeparam>
	/// <returns>
	/// The deserialized object (TPe)
	/// </returns>
	/// <remarks>
	/// This helper method help a lot compared to say SerializationHelper.Deserialize
	/// because it will add the type converter to the JsonSerializerOptions.
	/// </remarks>
	public static TPe Deserialize<TPe, U>(string data)
		where TPe: IPayloadEnvelope<U>, new()
	{
		var opts = Json.EnvelopeTypeHelper.CustomizedSerializerOptions<TPe, U>();
		return SerializationHelper.Deserialize<TPe>(data, opts);
	}
}
