using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Membership row: one per user of a conversation.
/// </summary>
public class ConversationMember : BaseEntity
{
    public string ConversationId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
}
