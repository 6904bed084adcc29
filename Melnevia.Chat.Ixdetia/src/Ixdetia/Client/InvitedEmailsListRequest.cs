/*
 * A payload type with no members of its own, derived from BasePayload over a list of strings.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Ixdetia.Client;

public class InvitedEmailsListRequest : BasePayload<List<string>>
{
}
