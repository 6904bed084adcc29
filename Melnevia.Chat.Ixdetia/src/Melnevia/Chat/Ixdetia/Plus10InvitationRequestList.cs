/*
 * Payload whose only member of its own is an Owner string.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;

public class Plus10InvitationRequestList: BasePayload
{
    public string Owner { get; set; }
}
