using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Asks for a new room, named Name, in the organization.
/// </summary>
public class CreateOrganizationRoomRequest : BasePayload
{
    public string OrganizationId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
