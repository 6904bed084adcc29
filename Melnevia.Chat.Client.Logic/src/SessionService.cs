/*
 * Keeps the current session in memory and saves each new value to device storage. LoadSession
 * restores a stored session only while it is unexpired, and SetSession builds one from a token
 * check response. Both replace the in-memory state and save it. State reads the last value without
 * waiting on the gate and is null until one of them has run.
 */
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Apps.Session;

namespace Melnevia.Chat.Client.Logic;
public class SessionService :ISessionService
{
    private string id = Guid.NewGuid().ToString();
    private readonly IDeviceStorage _store;
    private readonly IInstanceInfo info;
    SessionInformation _state = null;
    // A page load reads the session from several places at once; each read and its write-back, and
    // each SetSession, run one at a time, so none reads the file while another writes it.
    private readonly SemaphoreSlim _gate = new(1, 1);
    public SessionService(IDeviceStorage store, IInstanceInfo info)
    {
        _store = store;
        this.info = info;
    }
    public async Task<SessionInformation?> LoadSession()
    {
        await _gate.WaitAsync();
        try
        {
            var result = await _store.Load<SessionInformation>("melnevia-session");
            // Only a session whose Expires is set and later than the local clock is kept; one that
            // expired an hour ago, or has no Expires, is replaced by an empty session that is then
            // saved.
            if(result != null && result.Expires.HasValue&& result.Expires > DateTime.Now)
            {
                return await HandleSessionData(result);
            }
            return await HandleSessionData(null);
        }
        finally { _gate.Release(); }
    }

    public async Task<SessionInformation> SetSession(Abstraction.Payloads.VerifyTokenResponse response)
    {
        // A null response yields a session with every field null, which the next LoadSession
        // treats as expired.
        var model = new SessionInformation()
        {
            MelneviaUserId = response?.LoggedUserId,
            Token = response?.AuthToken,
            Expires = response?.Expires,
            DisplayName = response?.DisplayName,
        };

        await _gate.WaitAsync();
        try { return await HandleSessionData(model); }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Callers hold _gate. A null argument becomes an empty SessionInformation, so State is never
    /// null after this has run.
    /// </summary>
    private async Task<SessionInformation> HandleSessionData(SessionInformation? sessionInformation)
    {
        _state = sessionInformation ?? new();
        await _store.Save(_state);
        return _state;
    }

    public SessionInformation? State()
    {
        return _state;
    }
}
