/*
 * Connects the client transport when a saved session exists and reacts to transport state changes.
 * Init loads the session and, only if one exists, connects and sends a token request inside the
 * dialog service's handler. The constructor subscribes to transport and sign-in events. A closed
 * transport shows a translated connection error carrying the error message, or the state name when
 * there is no error. An open transport runs client initialization and asks for a login when that
 * returns false.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Client.Logic;
using SignIn.Model;

namespace Melnevia.Chat.Client.Components.Logic;

public class ClientConnectionService
{
    private readonly IClient _client;
    private readonly IClientTransport _clientTransport;
    private readonly IDialogService _dialogService;
    private readonly ITranslator<TransC> _translator;
    private readonly ISessionService _sessionService;

    public ClientConnectionService(IClient client, IClientTransport clientTransport, IDialogService dialogService, ITranslator<TransC> translator, ISessionService sessionService)
    {
        _client = client;
        _clientTransport = clientTransport;
        _dialogService = dialogService;
        _translator = translator;
        _sessionService = sessionService;
        // Handlers are attached once per instance, so every transport status change reaches this
        // instance from then on.
        this._clientTransport.ConnectionStatusChange += _transport_ConnectionStatusChange;
        _client.SignedInStatusChange += _client_SignedInStatusChange;
    }


    private Task _client_SignedInStatusChange(MelneviaConnectionStatus arg)
    {
        return Task.CompletedTask;
    }

    private async Task _transport_ConnectionStatusChange(ConnectionStatus arg)
    {
        switch (arg.State)
        {
            // C# takes the first matching case, so this guarded case must stay above the plain
            // Closed case or error messages would never be shown.
            case State.Closed when arg.Error != null:
                _dialogService.Error(_translator, "connectionError_0", arg.Error.Message);
                break;
            case State.Closed:
                _dialogService.Error(_translator, "connectionError_0", arg.State.ToString());
                break;
            case State.Open:
                var loggedIn = await _client.Init();
                // Only a false result asks for a login; a successful init leaves the user signed
                // in without a prompt.
                if (loggedIn == false)
                {
                    _dialogService.RequestLoginPrompt();
                }
                break;
        }
    }

    public async Task Init()
    {
        // Without a saved session this method returns without connecting the transport.
        var existingSession = await _sessionService.LoadSession();

        if (existingSession is not null)
        {
            await _dialogService.Handle(async () =>
            {
                await _clientTransport.Connect();
                var result = await _client.Request<UseTokenResponse>(new UseTokenRequest());
                return result;
            });
        }
    }
}
