/*
 * Request payload carrying the Name for a new organization.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class CreateOrganizationRequest : BasePayload
{
    public string Name { get; set; } = string.Empty;
}
