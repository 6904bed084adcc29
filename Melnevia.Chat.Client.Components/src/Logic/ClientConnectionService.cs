/*
 * Links the transport's connection state to sign-in. The constructor subscribes to the transport's
 * status changes and the client's sign-in changes. Init reconnects only for a stored session. Each
 * switch to Connected tries the client's automatic login and shows a login prompt if that fails. A
 * Failed state shows a translated connection error, and Denied is ignored.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Logic;
using SignIn.Model;

namespace Melnevia.Chat.Client.Components.Logic;

public class ClientConnectionService
{
    private readonly IClient client;
    private readonly IClientTransport clientTransport;
    private readonly IDialogService dialogService;
    private readonly ITranslator<TransC> translator;
    private readonly ISessionService sessionService;
    private readonly ICrypt crypt;

    public ClientConnectionService(
        IClient client,
        IClientTransport clientTransport,
        IDialogService dialogService,
        ITranslator<TransC> translator,
        ISessionService sessionService,
        ICrypt crypt)
    {
        this.client = client;
        this.clientTransport = clientTransport;
        this.dialogService = dialogService;
        this.translator = translator;
        this.sessionService = sessionService;
        this.crypt = crypt;
        // These handlers are attached once per instance, and the service is registered as scoped,
        // so each scope gets its own subscription.
        clientTransport.ConnectionStatusChange += _transport_ConnectionStatusChange;
        client.SignedInStatusChange += _client_SignedInStatusChange;
    }

    /// <summary>
    /// Connects only when a session is stored; errors from Connect or the token request go through
    /// dialogService.Handle. Then the crypto service is set up for the signed-in user and for each
    /// later sign-in.
    /// </summary>
    public async Task Init()
    {
        var session = await sessionService.LoadSession();
        if (session is not null)
        {
            await dialogService.Handle<UseTokenResponse>(async () =>
            {
                await clientTransport.Connect();
                return await client.Request<UseTokenResponse>(new UseTokenRequest());
            });
        }

        await crypt.Init(client);
    }

    /// <summary>
    /// Sign-in changes are accepted but cause no action here.
    /// </summary>
    private Task _client_SignedInStatusChange(MelneviaConnectionStatus arg)
    {
        return Task.CompletedTask;
    }

    private async Task _transport_ConnectionStatusChange(ConnectionStatus arg)
    {
        // The error text fills the placeholder of connectionError_0. Without an Error, the state's
        // name is used instead.
        if (arg.State == State.Failed)
        {
            if (arg.Error != null)
            {
                dialogService.Error(translator, "connectionError_0", arg.Error.Message);

            }
            else
            {
                dialogService.Error(translator, "connectionError_0", arg.State.ToString());
            }
            return;
        }
        // Denied ends without a dialog or a login attempt.
        if (arg.State == State.Denied)
        {
            return;
        }
        // States other than Failed, Denied and Connected fall through with no action.
        if (arg.State == State.Connected)
        {
            var success = await client.Init(); //auto login
            if (!success)
            {
                // Runs only when automatic login reports false, so the user can enter credentials.
                dialogService.RequestLoginPrompt();
            }
        }
    }
}
