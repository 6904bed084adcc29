using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// A new line for the conversation, already encrypted for its participants.
/// </summary>
public class SendChatPayloadRequest : BasePayload<SecuredData>
{
    public string ConversationId { get; set; } = string.Empty;
}
