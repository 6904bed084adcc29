/*
 * Payload with an error slot, a nullable contact list and a flag for enabled device contacts.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class ViewContactList : BasePayloadWithError
{
    public List<Contact>? ContactsList { get; set; }
    public bool EnabledDeviceContact { get; set; }
}
