/*
 * Server that initializes, pings for type T, lists sessions for a recipient, and builds contexts
 * per topic, user and token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Server;

public interface IMelneviaServer
{
    IMelneviaServerContext GetContext(string incomingTopic, string melneviaUserId, string payloadToken);
    Task Init();
    Task SendPing<T>();
    IEnumerable<IMelneviaUserSession> GetSessions(string to);
}
