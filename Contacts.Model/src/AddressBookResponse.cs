/*
 * Response payload that wraps an AddressBook in BasePayload and adds no members.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model;

public class AddressBookResponse: BasePayload<AddressBook>
{
}
