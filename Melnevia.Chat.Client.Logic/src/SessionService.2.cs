/*
 * Keeps the current session in memory and mirrors it to device storage. LoadSession reads the
 * stored session and keeps it only if its expiry is later than now; otherwise it uses an empty
 * SessionInformation. SetSession builds a session from a token response. Both go through
 * HandleSessionData, which sets the in-memory state and saves it, so State() returns null only
 * before either has run.
 */
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Logic;

public class SessionService : ISessionService
{
    private readonly IDeviceStorage _store;
    private readonly IInstanceInfo info;
    private SessionInformation? _state;
    private bool wasLoaded = false;
    /// <summary>
    /// Identifies this instance in debug output, which shows whether callers share a singleton or
    /// get scoped copies.
    /// </summary>
    private string id = Guid.NewGuid().ToString();
    public SessionService(IDeviceStorage store, IInstanceInfo info)
    {
        _store = store;
        this.info = info;
    }

    public async Task<SessionInformation?> LoadSession()
    {
        var sessionOnDisk = await _store.Load<SessionInformation>("melnevia-session");
        wasLoaded = true;
        
        // A null Expires counts as expired. The comparison uses local time.
        if (sessionOnDisk is not null && sessionOnDisk.Expires is not null && sessionOnDisk.Expires > DateTime.Now)
        {
            Debug.WriteLine($"SessionService: {id} LoadSession called, userId: {_state?.MelneviaUserId}, expires: {_state?.Expires}");
            return await HandleSessionData(sessionOnDisk);
        }
        
        Debug.WriteLine($"SessionService: {id} LoadSession called, Expiered: {_state?.Expires}");
        return await HandleSessionData(null);
    }

    public async Task<SessionInformation?> SetSession(VerifyTokenResponse response)
    {
        var sessionInformation = new SessionInformation()
        {
            MelneviaUserId = response?.LoggedUserId,
            Token = response?.AuthToken,
            Expires = response?.Expires,
            DisplayName = response?.DisplayName,
        };
        // Missing response fields become null session values.
        return await HandleSessionData(sessionInformation);
    }

    private async Task<SessionInformation?> HandleSessionData(SessionInformation? sessionInformation)
    {
        _state = sessionInformation ?? new SessionInformation();
        // The empty session is saved as well, so an expired or missing session in storage is
        // overwritten.
        await _store.Save(_state);
        return _state;
    }

    public SessionInformation? State()
    {
        Debug.WriteLine($"SessionService: {id} State called, userId: {_state?.MelneviaUserId}, expires: {_state?.Expires}");
        return _state;
    }
}
