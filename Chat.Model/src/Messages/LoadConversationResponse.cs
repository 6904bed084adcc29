/*
 * Response payload wrapping a conversation with its participants and public keys.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

public class LoadConversationResponse : BasePayload<ConversationWithCryptResponse>
{
}
