/*
 * Payload carrying a Contact through BasePayloadWithError, adding no members.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model.Payloads;

public class ContactSelector : BasePayloadWithError<Contact>
{
}
