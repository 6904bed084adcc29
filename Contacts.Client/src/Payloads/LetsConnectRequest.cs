/*
 * Payload with an optional Email, left null when not given.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Base.I18N;

namespace Contacts.Client.Payloads;

public class LetsConnectRequest : BasePayload
{
    public string? Email { get; set; }
}
