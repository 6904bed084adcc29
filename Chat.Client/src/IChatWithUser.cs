/*
 * Lets incoming chat payloads reach the view showing their conversation.
 */
using System.Threading.Tasks;
using Chat.Model.Messages;

namespace Chat.Client;

public interface IChatWithUser
{
    string ConversationId { get; }
    Task Handle(IncomingChatPayloadRequest data);
}
