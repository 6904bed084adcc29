using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// D lists the entry ids whose stored lines are wanted.
/// </summary>
public class EntriesPayloadsRequest : BasePayload<List<string>>
{
    public string ConversationId { get; set; } = string.Empty;
}
