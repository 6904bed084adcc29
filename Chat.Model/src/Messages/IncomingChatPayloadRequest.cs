using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// A stored line relayed to each member; Id is the id of its entry.
/// </summary>
public class IncomingChatPayloadRequest : BasePayload<SecuredData>
{
    public string Id { get; set; } = string.Empty;
    public string AuthorId { get; set; } = string.Empty;
    public string ConversationId { get; set; } = string.Empty;
}
