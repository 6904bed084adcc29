/*
 * Stored organization record with its Name and a Status that defaults to Active.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class OrganizationEntity : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public OrganizationStatus Status { get; set; } = OrganizationStatus.Active;
}
