/*
 * Loads the session, sets it from a token verification response, and returns the current session
 * state synchronously.
 */
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Components.Apps.Session;

namespace Melnevia.Chat.Client.Logic;

public interface ISessionService
{
    Task<SessionInformation> LoadSession();
    Task<SessionInformation> SetSession(VerifyTokenResponse response);

    SessionInformation State();
}
