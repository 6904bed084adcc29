namespace Melnevia.Chat.Abstraction.Payloads;

/// <summary>
/// Payload that can carry a translatable error.
/// </summary>
public interface IPayloadWithError : IPayload, ITranslatableError
{
}
