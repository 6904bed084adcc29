using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Membership row of an organization; Role names the member's part, such as "Owner".
/// </summary>
public class OrganizationMemberEntity : BaseEntity
{
    public string OrganizationId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
}
