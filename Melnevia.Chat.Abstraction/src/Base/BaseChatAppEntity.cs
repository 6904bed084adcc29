/*
 * Adds a conversation id, empty by default, to the user entity base and passes an optional default
 * id through to that base.
 */
using Melnevia.Chat.Abstraction.Server;

namespace Melnevia.Chat.Abstraction.Base;

public class BaseChatAppEntity : BaseUserEntity, IChatAppEntity
{
    public string ConversationId { get; set; } = string.Empty;

    public BaseChatAppEntity()
    {
    }

    public BaseChatAppEntity(string? defaultIdValue = null)
        : base(defaultIdValue)
    {
    }
}
