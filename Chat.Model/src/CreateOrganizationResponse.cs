/*
 * Response payload returning the created organization as an OrganizationOverview.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

public class CreateOrganizationResponse : BasePayload
{
    public OrganizationOverview Organization { get; set; }
}
