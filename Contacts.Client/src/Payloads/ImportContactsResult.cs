/*
 * Payload with an error slot listing ImportContactInfo entries; the list starts empty, not null.
 */
using Contacts.Client.Model;
using Melnevia.Chat.Abstraction.Base;
using Contacts.Model;
using Melnevia.Chat.Abstraction.Users;

namespace Contacts.Client.Payloads;

public class ImportContactsResult : BasePayloadWithError
{
    public List<ImportContactInfo> Contacts { get; set; } = new();
}
