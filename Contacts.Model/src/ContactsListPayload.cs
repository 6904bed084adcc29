/*
 * Carries a ContactsList as a payload and adds no members of its own.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model;

public class ContactsListPayload : BasePayload<ContactsList>
{
}
