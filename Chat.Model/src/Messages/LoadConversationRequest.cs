/*
 * Request payload naming, by Id, the conversation to load.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

public class LoadConversationRequest : BasePayload
{
    public string Id { get; set; } = string.Empty;
}
