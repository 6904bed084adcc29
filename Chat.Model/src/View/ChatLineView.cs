using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.View;

/// <summary>
/// One line as shown in a conversation: D is its ciphertext, Id the id of its entry.
/// </summary>
public class ChatLineView : BasePayload<string>
{
    public string Id { get; set; } = string.Empty;
    public string AuthorId { get; set; } = string.Empty;
}
