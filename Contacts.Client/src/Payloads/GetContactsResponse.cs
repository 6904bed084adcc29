/*
 * Payload with an error slot, whose ContactsList holds address-book entries or null.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class GetContactsResponse : BasePayloadWithError
{
    public List<Contact>? ContactsList { get; set; }
}
