using System.Text.Json;
using System.Text.Json.Serialization;
using Melnevia.Chat.Common;
namespace Melnevia.Chat.Messaging.Json;

/// <summary>
/// Helper for serializing and deserializing this kind of envelope type.
/// </summary>
public static class EnvelopeTypeHelper
{
	/// <summary>
	/// Add converter to the JsonSerializerOptions to serialize and deserialize the specified TPe.
	/// </summary>
	/// <typeparam name="TPe"> Specialized envelope type </typeparam>
	/// <typeparam name="U"> Payload type of the envelope </typeparam>
	public static JsonSerializerOptions CustomizedSerializerOptions<TPe, U>()
		where TPe: IPayloadEnvelope<U>, new()
	{
		var resolver = TypeResolverSingleton.Resolver;
		var opts = new JsonSerializerOptions(resolver.Options);
		opts.Converters.Add(new EnvelopeTypeConverter<TPe, U>());
		return opts;
	}
}
