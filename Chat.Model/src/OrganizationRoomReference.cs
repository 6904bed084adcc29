/*
 * A room as listed: its conversation id, shown name and application ids.
 */
namespace Chat.Model;

public class OrganizationRoomReference
{
    public string? ConversationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<string> ApplicationIds { get; set; } = [];
}
