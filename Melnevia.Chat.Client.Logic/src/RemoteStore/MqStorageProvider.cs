/*
 * Creates a new server-side storage for each GetStorage call, with the given app and user ids set
 * on it; every instance shares the one transport and session service.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic.RemoteStore;
public class MqStorageProvider(IClientTransport transport, ISessionService sessionService) : IServerStorageProvider
{
    private readonly IClientTransport _transport = transport;
    private readonly ISessionService _sessionService = sessionService;

    public IUserStorage GetStorage(string appId, string userId)
    {
        return new MqServerSideStorage(_transport, _sessionService)
        {
            AppId = appId,
            UserId = userId
        };
    }

}
