/*
 * Response payload listing organizations, each as an overview with its rooms.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class ListOrganizationsResponse : BasePayload
{
    public List<OrganizationOverview> Organizations { get; set; } = [];
}
