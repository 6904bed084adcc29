/*
 * Ties the client transport to the session service. Sends and requests carry the session token
 * when signed in, and they connect the transport on demand. Token-verification responses update
 * the session, and both they and transport closures raise SignedInStatusChange. Init loads the
 * stored session and announces the initial sign-in state.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Id;

namespace Melnevia.Chat.Client.Logic;

internal class MelneviaClient : IClient
{
    private readonly ISessionService _melneviaUserService;

    public MelneviaClient(IClientTransport transport, ISessionService melneviaUserService)
    {
        Transport = transport;
        _melneviaUserService = melneviaUserService;
        
        Transport.ConnectionStatusChange += TransportOnConnectionStatusChange;
        Transport.Subscribe<VerifyTokenResponse>(HandleIncomingMelneviaClientId);
    }
    
    /// <summary>
    /// Reads the in-memory session state, whereas SignedIn reloads the session through LoadSession.
    /// </summary>
    private string MelneviaClientId => _melneviaUserService.State()?.MelneviaUserId;
    private IClientTransport Transport { get; }

    public async Task<bool> Init()
    {
        var session = await _melneviaUserService.LoadSession();

        // LoadSession hands back an empty session when none is stored, so the user id tells. The
        // status event carries it either way, so a sign-out is heard too; a stored session raises
        // it with IsConnected true, even though the transport may not be connected yet.
        var signedIn = !string.IsNullOrWhiteSpace(session?.MelneviaUserId);
        await OnConnectionStatusChanged(signedIn);
        return signedIn;
    }


    public async Task Send(IPayload payload) => await Transport.Send(payload, await ConnectOrLoadToken());

    public async Task<TResponse> Request<TResponse>(IPayload payload) where TResponse : class, IPayload
    {
        return await Transport.Request<TResponse>(payload, await ConnectOrLoadToken());
    }
    

    public bool IsSignedIn
    {
        get
        {
            var v = !string.IsNullOrWhiteSpace(MelneviaClientId);
            // Uses the non-short-circuit & operator, so both sides are evaluated. Signed in means
            // the transport is connected and the state holds a non-blank user id.
            return Transport.IsConnected & v;
        }
    }

    private async Task<string> MelneviaIdInSession()
    {
        var session = await _melneviaUserService.LoadSession();

        var melneviaUserId = session?.MelneviaUserId;
        
        return melneviaUserId;
    }

    public async Task<bool> SignedIn()
    {
        var melneviaUserId = await MelneviaIdInSession();
        
        var connected = Transport.IsConnected;
        var hasUser = !string.IsNullOrWhiteSpace(melneviaUserId);
        
        return connected & hasUser;
    }

    public event Func<MelneviaConnectionStatus, Task> SignedInStatusChange;

    private async Task<string> ConnectOrLoadToken()
    {
        string? token = null;

        // IsSignedIn is checked before connecting, so while the transport is down the token stays
        // null for that call even if a session is stored. Being signed in with no token in state
        // gives an empty string.
        if (IsSignedIn)
        {
            token = _melneviaUserService.State()?.Token ?? string.Empty;
        }

        if (!Transport.IsConnected)
        {
            await Transport.Connect();
        }

        return token;
    }

    private async Task HandleIncomingMelneviaClientId(string topic, VerifyTokenResponse arg, string token)
    {
        await _melneviaUserService.SetSession(arg);
        
        // The session is stored for every response, but the status event fires only when
        // LoggedUserId is non-blank, and then always with true.
        if (!string.IsNullOrWhiteSpace(arg.LoggedUserId))
        {
            await OnConnectionStatusChanged(arg?.LoggedUserId != null);
        }
    }

    private async Task OnConnectionStatusChanged(bool connected)
    {
        // With several subscribers, Invoke runs them all but returns only the last one's Task, so
        // only that handler is awaited.
        if (SignedInStatusChange != null)
            await SignedInStatusChange?.Invoke(new MelneviaConnectionStatus
            {
                IsConnected = connected
            });
    }

    private async Task TransportOnConnectionStatusChange(ConnectionStatus arg)
    {
        // Only closing states are forwarded, as false; other transport states raise nothing, so
        // true is raised only by Init or a verification response.
        if (arg.State == State.Closed || arg.State == State.ForceClose)
        {
            await OnConnectionStatusChanged(false);
        }
    }

    public override string ToString()
    {
        var re = $"MelneviaClientId: {MelneviaClientId}" + Environment.NewLine;
        re = re + $"IsConnected: {IsSignedIn}" + Environment.NewLine;
        re = re + $"Transport: {Transport}" + Environment.NewLine;

        return re;
    }
}
