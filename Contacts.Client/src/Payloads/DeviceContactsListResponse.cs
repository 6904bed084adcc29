/*
 * Payload with an error slot, whose D holds the contacts read from the device phone book.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class DeviceContactsListResponse : BasePayloadWithError<List<Contact>>
{
}
