/*
 * Payload tied to one conversation through ConversationId.
 */
namespace Melnevia.Chat.Abstraction;

public interface IConversationPayload : IPayload
{
    string ConversationId { get; set; }
}
