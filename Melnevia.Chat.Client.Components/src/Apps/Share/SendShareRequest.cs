using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Messaging;
using System.Collections.Generic;

namespace Melnevia.Chat.Client.Components.Apps.Share;

/// <summary>
/// Payload asking the share app to send an envelope; SendSharedData uses only the first UserIds
/// entry.
/// </summary>
internal class SendShareRequest : BasePayload
{
    public List<string> UserIds { get; set; } = new();
    public PayloadEnvelope Data { get; set; }
}
