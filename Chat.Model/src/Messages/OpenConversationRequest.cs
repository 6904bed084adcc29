using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// Opens the conversation of exactly these users, the sender among them, creating it when none
/// exists.
/// </summary>
public class OpenConversationRequest : BasePayload
{
    public List<string> Users { get; set; } = [];
    public bool CreateNew { get; set; }
}
