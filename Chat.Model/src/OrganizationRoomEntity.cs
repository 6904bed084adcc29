using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Links a conversation to an organization as one of its rooms.
/// </summary>
public class OrganizationRoomEntity : BaseEntity
{
    public string OrganizationId { get; set; } = string.Empty;
    public string ConversationId { get; set; } = string.Empty;
}
