/*
 * Builds the context a fat client app runs in from the current session. When a user is logged in,
 * it gets server-side storage, a user reference and, if the app declares any feeds, a data feed.
 * Device storage is set up in every case. Actions go through the injected application runner, and
 * the culture is read from the culture manager on each access.
 */
using System.Linq;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Logic;
internal class MelneviaFatClientContext : IFatClientContext
{
    private readonly ICultureManager cultureManager;
    private readonly IApplicationRunner applicationRunner;

    public MelneviaFatClientContext(
        IClient client, 
        IApp melneviaClientApp,
        ISessionService sessionService,
        IServerStorageProvider storageProvider,
        ILocalClientStorageProvider clientStorageProvider,
        ICultureManager cultureManager,
        IApplicationRunner applicationRunner
    )
    {
        var session = sessionService?.State();
        this.Client = client;
        this.cultureManager = cultureManager;
        this.applicationRunner = applicationRunner;
        // Device storage falls back to this user id when no session user exists, so anonymous use
        // still gets device storage under the id "_".
        var deviceUserId = "_";
        
        if(!string.IsNullOrWhiteSpace(session?.MelneviaUserId))
        {
            // The server provider takes appId first, while the local provider below takes userId
            // first; keep each call's argument order as written.
            var userStorage = storageProvider.GetStorage(
                melneviaClientApp.Id,
                session.MelneviaUserId
                );
            this.ApplicationStorage = userStorage;
            this.User = new UserReference()
            {
                Id = session.MelneviaUserId,
                DisplayName = session.DisplayName
            };
            deviceUserId = session.MelneviaUserId;           
            if(melneviaClientApp.GetFeedDefinitions().Any())
            {
                // The feed receives this context before DeviceStorage is assigned below.
                DataFeed = new AppDataFeed(melneviaClientApp.Id, this);
            }
        }

        var deviceStorage = clientStorageProvider.GetStorage(
            deviceUserId,
                melneviaClientApp.Id
                );
        this.DeviceStorage = deviceStorage;
        
    }
    public IClient Client { get; set; }

    public IUserStorage DeviceStorage { get; }

    public IUserStorage ApplicationStorage { get; set; }

    public UserReference User { get; }
    public string CurrentCulture => cultureManager.Current;

    public async Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument)
    {
        return await applicationRunner.RunAction(applicationName, actionName, argument);
    }

    public IAppDataFeed DataFeed { get; protected set; }
    public ISharedStorageContext SharedStorage => null;
}
