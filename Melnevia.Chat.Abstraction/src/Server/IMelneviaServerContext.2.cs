/*
 * Server-side context: adds repository, transport, sender id, transport info, comms and server
 * access to the client context members, and runs application actions.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Abstraction.Server;

public interface IMelneviaServerContext: IFatClientContext, IThinClientContext
{
    IRepository Repository { get; }
    IServerTransport Transport { get; }
    string MelneviaIdSender { get; }
    IMelneviaServer Server { get; }
    ITransportInfo TransportInfo { get; }
    ICommsService Comms { get; set; }
    Task<IPayload> Run<TApp>(string actionName, IPayload argument = null) where TApp : IApp;
    /// <summary>
    /// InitApplicationStorage and InitSharedStorage take the ids that application and shared
    /// storage are prepared for.
    /// </summary>
    void InitApplicationStorage(string melneviaUserId, string applicationId);
    void InitSharedStorage(string appId);
    bool IsNotAuthenticated();
    /// <summary>
    /// Returns a context for another user id.
    /// </summary>
    IMelneviaServerContext GetForUser(string userMelneviaId);
}
