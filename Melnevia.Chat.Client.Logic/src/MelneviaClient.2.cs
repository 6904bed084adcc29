/*
 * Wraps IClientTransport with session-aware sending and sign-in status. The constructor subscribes
 * to transport connection changes and to VerifyTokenResponse messages. A token response is stored
 * through ISessionService and, when it carries a user ID, raises SignedInStatusChange with
 * connected true. A transport disconnect or failure raises it with false. Send and Request connect
 * lazily and attach the session token only when already signed in.
 */
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Client.Logic;

class MelneviaClient : IClient
{
    private readonly ISessionService _melneviaUserService;

    public MelneviaClient(IClientTransport transport, ISessionService melneviaUserService)
    {
        Transport = transport;
        _melneviaUserService = melneviaUserService;
        transport.ConnectionStatusChange += TransportOnConnectionStatusChange;
        transport.Subscribe<VerifyTokenResponse>(HandleIncomingMelneviaClientId);
    }

    /// <summary>
    /// Reads the in-memory session, which is null until a session has been loaded or set.
    /// </summary>
    private string? MelneviaClientId => _melneviaUserService.State()?.MelneviaUserId;
    private IClientTransport Transport { get; }

    public async Task<bool> Init()
    {
        var sessionInfo = await _melneviaUserService.LoadSession();
        // With SessionService, LoadSession returns an empty SessionInformation rather than null
        // for a missing or expired session, so this branch runs in that case too.
        if (sessionInfo != null)
        {
            await OnConnectionStatusChanged(true);
            return true;
        }
        return false;
    }
    public async Task Send(IPayload payload)
    {
        await Transport.Send(payload, await ConnectOrLoadToken());
    }
    
    public async Task<TResponse> Request<TResponse>(IPayload payload) where TResponse : class, IPayload
    {
        return await Transport.Request<TResponse>(payload, await ConnectOrLoadToken());
    }
    
    /// <summary>
    /// Uses the cached session state, while SignedIn reloads it from storage.
    /// </summary>
    public bool IsSignedIn
    {
        get
        {
            var hasMelneviaClinetId = !string.IsNullOrWhiteSpace(MelneviaClientId);
            var isConnectedToServer = Transport.IsConnected;
            var connected = isConnectedToServer && hasMelneviaClinetId;
            return connected;
        }
    }

    private async Task<string?> MelneviaIdInSession()
    {
        // LoadSession also replaces the service's in-memory state and saves it back.
        var sessionInfo = await _melneviaUserService.LoadSession();
        return sessionInfo?.MelneviaUserId;
    }

    public async Task<bool> SignedIn()
    {
        var sessionMelneviaId = await MelneviaIdInSession();
        var isConnectedToServer = Transport.IsConnected;
        var hasMelneviaClinetId = !string.IsNullOrWhiteSpace(sessionMelneviaId);
        var connected = isConnectedToServer && hasMelneviaClinetId;
        return connected;
    }

    public event Func<MelneviaConnectionStatus, Task>? SignedInStatusChange;

    private async Task<string?> ConnectOrLoadToken()
    {
        string? token = null;
        // IsSignedIn requires an open connection, so the first send on a disconnected transport
        // goes with a null token. For example, with a valid session and a closed transport,
        // IsSignedIn is false, Connect runs, and the payload is sent without a token.
        if (IsSignedIn)
            token =  _melneviaUserService.State()?.Token ?? string.Empty;
        if (!Transport.IsConnected)
            await Transport.Connect();
        return token;
    }

    private async Task HandleIncomingMelneviaClientId(string topic, VerifyTokenResponse arg, string token)
    {
        // The session is stored even when LoggedUserId is empty, but the event is raised only when
        // a user ID is present.
        await  _melneviaUserService.SetSession(arg);
        if (!string.IsNullOrWhiteSpace(arg.LoggedUserId))
            await OnConnectionStatusChanged(arg?.LoggedUserId is not null);
    }

    private async Task OnConnectionStatusChanged(bool connected)
    {
        // When several handlers are attached, Invoke returns only the last handler's task, so only
        // that one is awaited.
        if (SignedInStatusChange is not null)
            await  SignedInStatusChange?.Invoke(new MelneviaConnectionStatus()
            {
                IsConnected = connected
            });
    }

    private async Task TransportOnConnectionStatusChange(ConnectionStatus arg)
    {
        // Only DISCONNECTED and FAILED raise the event; other states are ignored.
        if (arg.State is State.DISCONNECTED or State.FAILED)
            await OnConnectionStatusChanged(false);
    }

    public override String ToString()
    {
        return  "MelneviaClientId: " + MelneviaClientId + Environment.NewLine +
                $"IsConnected: {IsSignedIn}" + Environment.NewLine +
                $"Transport: {Transport}" + Environment.NewLine;
    }
}
