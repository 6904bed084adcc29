/*
 * Extends the thin client context with an IClient for sending payloads and making requests.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IFatClientContext : IThinClientContext, IContext
{
    IClient Client { get; }
}
