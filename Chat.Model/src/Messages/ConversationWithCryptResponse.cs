using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;

namespace Chat.Model.Messages;

/// <summary>
/// A conversation with its participants' public keys, the recipients a new line is encrypted for.
/// </summary>
public class ConversationWithCryptResponse : BasePayload
{
    public Conversation ConversationData { get; set; }
    public List<string> PublicKeys { get; set; } = [];
    public List<UserReference> Participants { get; set; } = [];
}
