/*
 * Abstract base for the chat main control. It joins the fat-client payload control over
 * ChatMainResponse with IChatWithUser, so callers can reach the open conversation and push
 * incoming payloads to it.
 */
using Chat.Client;
using Chat.Model;
using Chat.Model.Messages;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Chat.GUI;

public abstract class ChatMainReposneUserControlBase : BasePayloadControlFatClient<ChatMainResponse, ChatApp>, IChatWithUser
{

    public abstract string ConversationId { get; }

    public abstract Task Handle(IncomingChatPayloadRequest data);

}
