/*
 * Extends the user entity contract with a settable conversation id.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IChatAppEntity : IUserEntity
{
    string ConversationId { get; set; }
}
