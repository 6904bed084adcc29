/*
 * Payload with a single Allowed flag, false unless the sender sets it.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class ImportContactsRequest : BasePayload
{
    public bool Allowed { get; set; } = false;
}
