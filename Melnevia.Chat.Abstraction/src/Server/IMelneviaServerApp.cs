using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Abstraction.Server;

/// <summary>
/// Server app: the host subscribes its actions to the transport through StartListening.
/// </summary>
public interface IMelneviaServerApp : IApp<IMelneviaServerContext>
{
    void StartListening(IServerTransport transport, IMelneviaServer melneviaServer);
}
