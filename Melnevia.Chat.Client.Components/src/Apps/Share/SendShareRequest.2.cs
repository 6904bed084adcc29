/*
 * Data to share plus target user ids; ShareApp sends only to the first.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Components.Apps.Share;

internal class SendShareRequest : BasePayload
{
    public PayloadEnvelope? Data { get; set; } = null;
    public List<string> UserIds { get; set; } = new();
}
