/*
 * A request payload with no members of its own; everything it carries comes from BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model;

public class RequestGetMelneviaContact : BasePayload
{
}
