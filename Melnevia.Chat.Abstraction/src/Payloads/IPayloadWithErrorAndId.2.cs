/*
 * Payload carrying an error, extended with a settable id.
 */
namespace Melnevia.Chat.Abstraction.Payloads;

public interface IPayloadWithErrorAndId:IPayloadWithError
{
    string Id { get; set; }
}
