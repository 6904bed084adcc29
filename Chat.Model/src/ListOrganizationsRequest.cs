using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Carries no fields; lists the organizations the sender is a member of.
/// </summary>
public class ListOrganizationsRequest : BasePayload
{
}
