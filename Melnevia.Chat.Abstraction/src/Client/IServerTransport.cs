/*
 * Adds token-bearing server sends to a transport connection: to one device, from the server, and
 * as a request or response tied to an incoming topic.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IServerTransport : ITransport, IConnection
{
    Task SendToDevice(IPayload payload, string device, string token);
    Task SendFromServer(IPayload payload, string token);
    Task RespondOnRequest(IPayload result, string payloadIncomingTopic, string token);
    Task RequestToDevice(IPayload result, string incomingTopic, string token);
}
