/*
 * Server-side transport: sends to a specific device, sends from the server, responds to a request
 * on its incoming topic and requests to a device, with every call carrying a token.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface IServerTransport:ITransport
{
    Task SendToDevice(IPayload payload, string device, string token);
    Task SendFromServer(IPayload payload, string token);
    Task RespondOnRequest(IPayload result, string payloadIncomingTopic, string token);
    Task RequestToDevice(IPayload result, string incomingTopic, string token);
}
