/*
 * Client-side transport that sends payloads and makes typed requests, each call carrying an
 * explicit token string.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface IClientTransport:ITransport
{
    Task Send(IPayload payload, string token);
    Task<T> Request<T>(IPayload payload, string token) where T:IPayload;
}
