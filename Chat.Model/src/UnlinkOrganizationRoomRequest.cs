/*
 * Request payload removing conversation ConversationId from organization OrganizationId's rooms.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class UnlinkOrganizationRoomRequest : BasePayload
{
    public string OrganizationId { get; set; } = string.Empty;
    public string ConversationId { get; set; } = string.Empty;
}
