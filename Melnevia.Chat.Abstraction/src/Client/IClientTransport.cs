/*
 * Adds token-bearing send and typed request calls to a transport connection.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IClientTransport : ITransport, IConnection
{
    Task Send(IPayload payload, string token);
    Task<T> Request<T>(IPayload payload, string token) where T : IPayload;
}
