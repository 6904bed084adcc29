/*
 * Carries an AddressBook as a payload and adds no members beyond BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model;

public class AddressBookResponse : BasePayload<AddressBook>
{
}
