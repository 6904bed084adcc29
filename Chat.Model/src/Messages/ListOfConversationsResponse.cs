/*
 * Response listing conversation references, or carrying an error instead.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

public class ListOfConversationsResponse : BasePayloadWithError
{
    public List<ConversationReference> Conversations { get; set; } = [];
}
