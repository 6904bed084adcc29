/*
 * Request payload setting a new Title on conversation ConversationId.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

public class RenameConversationRequest : BasePayload
{
    public string ConversationId { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}
