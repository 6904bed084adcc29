using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Server;

public interface IUserSessions
{
    IMelneviaUserSession GetSession(string melneviaId, string authToken);
    /// <summary>
    /// A session is added with a device id but looked up by Melnevia id and token.
    /// </summary>
    Task<IMelneviaUserSession> AddSession(string melneviaId, string authToken, string deviceId);

    IEnumerable<IMelneviaUserSession> GetSessions(string melneviaId);
    Task UpdateSession(ITransportInfo contextTransportInfo);

    /// <summary>
    /// The count is a long, not an int.
    /// </summary>
    long ActiveCount { get; }
}
