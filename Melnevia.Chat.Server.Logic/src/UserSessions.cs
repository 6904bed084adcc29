/*
 * Keeps user sessions in an in-memory list that is filled from the repository on first access and
 * then kept in step with this class's inserts and updates. AddSession reuses a live session
 * matching user and token, updating its connection id, or creates one valid for 7200 minutes.
 * GetSession, GetSessions and ActiveCount filter the cached list by expiry against the current UTC
 * time, so expired sessions stay in the list but are skipped.
 */
using System.Linq.Expressions;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server.Models;

namespace Melnevia.Chat.Server.Logic;

public class UserSessions : IUserSessions
{
    private const int TokenValidityInMinutes = 7200;
    private readonly IRepository _repo;

    private List<IMelneviaUserSession> _sessions = null;

    public UserSessions(IRepository repo)
    {
        _repo = repo;
    }

    /// <summary>
    /// Loaded lazily on first use and never reloaded, so later changes must go through this class
    /// to show up here.
    /// </summary>
    private List<IMelneviaUserSession> Sessions
    {
        get
        {
            if (_sessions == null)
                _sessions = LoadDbSessions();
            return _sessions;
        }
    }

    private List<IMelneviaUserSession> LoadDbSessions()
    {
        // The predicate selects every stored session with an Id, expired ones included.
        var dbList = _repo.Find<MelneviaUserSession>(e => e.Id != null).ToList();
        return dbList.Select(e => (IMelneviaUserSession)e).ToList();
    }

    public IMelneviaUserSession GetSession(string melneviaId, string authToken)
    {
        // active state
        var session1
            = Sessions.FirstOrDefault(x =>
                    x.MelneviaUserId == melneviaId
                    && authToken == x.Token
                    && x.Expires > DateTime.UtcNow
            );

        return session1;

    }

    public async Task<IMelneviaUserSession> AddSession(string melneviaUserId, string authToken, string senderConnectionId)
    {
        var session = GetSession(melneviaUserId, authToken);

        if (session == null)
        {
            var melneviaUserSession = new MelneviaUserSession
            {
                Token = authToken,
                MelneviaUserId = melneviaUserId,
                Expires = DateTime.Now.AddMinutes(TokenValidityInMinutes),
                ConnectionId = senderConnectionId
            };

            // Added to the cache before the insert is awaited, so it stays visible to lookups even
            // if the insert then throws.
            Sessions.Add(melneviaUserSession);
            await _repo.Insert<MelneviaUserSession>(melneviaUserSession);
            return melneviaUserSession;
        }

        // Same user and token arriving on a different connection moves the existing session to
        // that connection instead of creating a duplicate.
        if (session.ConnectionId != senderConnectionId)
        {
            session.ConnectionId = senderConnectionId;
            await _repo.Update<MelneviaUserSession>((MelneviaUserSession)session);
        }

        return session;
    }

    public IEnumerable<IMelneviaUserSession> GetSessions(string melneviaId)
    {
        var sessions = Sessions.Where(x =>
            x.MelneviaUserId == melneviaId
            && x.Expires > DateTime.UtcNow
        );
        return sessions;
    }

    public async Task UpdateSession(ITransportInfo contextTransportInfo)
    {
        var s
            = GetSession(contextTransportInfo.UserId, contextTransportInfo.Token);
        // GetSession returns null when there is no live session, so there is nothing to update in that case.
        if (s == null)
            return;
        s.ConnectionId = contextTransportInfo.SenderConnectionId;
        await _repo.Update<MelneviaUserSession>((MelneviaUserSession)s);
    }

    public long ActiveCount => Sessions.Count(e => e.Expires > DateTimeOffset.UtcNow);
}
