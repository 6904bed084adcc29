/*
 * Session registry: adds sessions per user, token and device, finds one by user and token or all
 * for a user, updates from transport info, and counts active sessions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Server;

public interface IUserSessions
{
    IMelneviaUserSession GetSession(string melneviaId, string authToken);
    Task<IMelneviaUserSession> AddSession(string melneviaId, string authToken, string deviceId);
    IEnumerable<IMelneviaUserSession> GetSessions(string melneviaId);
    Task UpdateSession(ITransportInfo contextTransportInfo);
    long ActiveCount { get; } 
}
