/*
 * Connects an app's declared actions to a server transport. StartListening subscribes one handler
 * per single-argument action, keyed by that argument's type. Each handler takes a user id from the
 * token, gets a per-request context from the server, runs the named action and sends back any
 * non-null result. Initialisation is forwarded to the abstract ServerOnInit.
 */
#region

using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Server;

#endregion

namespace Melnevia.Chat.Base.Server;

public abstract class BaseServerApp : BaseApp<IMelneviaServerContext>, IMelneviaServerApp
{
    protected BaseServerApp(ITranslator translator = null) : base(translator)
    {
    }

    public ITransport Transport { get; }

    protected override async Task OnInit()
    {
        await ServerOnInit();
    }

    protected abstract Task ServerOnInit();
    protected void InitSharedStorage(IMelneviaServerContext ctx) => ctx.InitSharedStorage(Id);

    public void StartListening(IServerTransport transport, IMelneviaServer melneviaServer)
    {
        var actions = GetActions();
        foreach (var action in actions)
        {
            // Actions with no arguments are skipped, so they never get a subscription, while more
            // than one argument aborts the whole loop.
            if (action?.Arguments == null || !action.Arguments.Any()) continue;

            if (action.Arguments.Count != 1)
                throw new ArgumentException("Only one argument is supported");

            var firstArg = action.Arguments[0];
            transport.Subscribe(firstArg.Type, Handle(melneviaServer, action));
        }
    }

    private IncomingMessageHandler Handle(IMelneviaServer server,
        ApplicationActionDescription applicationActionDescription)
    {
        return async (string topic, IPayload data, string token) =>
        {
            var melneviaUserId = extractMelneviaUserId(token);
            var localCtx = server.GetContext(topic, melneviaUserId, token);
            var result = await Run(applicationActionDescription.Name, localCtx, data);
            if (result != null)
            {
                // A null result sends nothing; topics containing "/req/" get a response, and all
                // others are sent on as a device request.
                if (topic.Contains("/req/"))
                    await localCtx.Transport.RespondOnRequest(result, topic, token);
                else
                    await localCtx.Transport.RequestToDevice(result, topic, token);
            }
        };
    }

    private string extractMelneviaUserId(string dataToken)
    {
        // Tokens that are blank or have no slash give a null user id; otherwise the second segment
        // is used, e.g. "a/b/c" gives "b".
        if (string.IsNullOrWhiteSpace(dataToken) || dataToken.IndexOf("/", StringComparison.Ordinal) == -1)
            return null;
        var split = dataToken?.Split('/');

        var melneviaUserId = split?[1];
        return melneviaUserId;
    }
}
