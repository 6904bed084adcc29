/*
 * Deep-copies a contact by serializing then deserializing it, falling back to an empty Contact on
 * null.
 */
using Contacts.Model;
using Melnevia.Chat.Common;

namespace Contacts.Client.Payloads;

public static class ContactHelpers
{
    public static Contact Clone(this Contact contact)
    {
        return contact.Serialize().Deserialize<Contact>() ?? new Contact();
    }
}
