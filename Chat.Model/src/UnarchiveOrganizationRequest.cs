/*
 * Request payload naming, by OrganizationId, the organization to bring back from archive.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class UnarchiveOrganizationRequest : BasePayload
{
    public string OrganizationId { get; set; } = string.Empty;
}
