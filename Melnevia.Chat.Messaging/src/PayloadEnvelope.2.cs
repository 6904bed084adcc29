using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Messaging.Json;
namespace Melnevia.Chat.Messaging;

/// <remarks>
/// Represents an generic envelope that contains a payload that implements <see cref="IPayload"/>.
/// </remarks>
public class PayloadEnvelope: GenericEnvelope<IPayload>
{
	/// <summary>
	/// Setting D to null leaves TypeName null, since a null payload records no name.
	/// </summary>
	public PayloadEnvelope() : base() => D=null;
	/// <summary>
	/// A non-null payload here fills TypeName through the base constructor.
	/// </summary>
	public PayloadEnvelope(IPayload? data=null) : base(data) {}

	/// <summary>
	/// Deserialize an envelope from a string.
	/// </summary>
	/// <param name="data"> The string to deserialize. </param>
	/// <returns>
	/// The deserialized envelope.
	/// </returns>
	public static PayloadEnvelope Deserialize(string data)
		=> GenericEnvelopeHelpers.Deserialize<PayloadEnvelope, IPayload>(data);
}
