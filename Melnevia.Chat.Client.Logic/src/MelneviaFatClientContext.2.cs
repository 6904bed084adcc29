/*
 * Supplies a fat-client app with the client, storage, user, culture and data feed, and lets it run
 * other apps' actions through the runner. Its contents are fixed at construction from the session
 * state at that moment. With a user ID it gets server storage, a user reference, a data feed, and
 * device storage partitioned by that user ID. Without one, device storage uses the partition "_"
 * and ApplicationStorage, User and DataFeed stay null.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Client.Logic;

class MelneviaFatClientContext : IFatClientContext
{
    private readonly Melnevia.Chat.Base.I18N.ICultureManager cultureManager;
    private readonly IApplicationRunner applicationRunner;
    
    public MelneviaFatClientContext(
        IClient client,
        IApp melneviaClientApp, ISessionService sessionService,
        IServerStorageProvider storageProvider, ILocalClientStorageProvider clientStorageProvider, Melnevia.Chat.Base.I18N.ICultureManager cultureManager, IApplicationRunner applicationRunner)
    {
        var session = sessionService?.State();
        Client = client;
        this.cultureManager = cultureManager;
        this.applicationRunner = applicationRunner;

        // Partitioning device storage by user ID keeps the data of different users on one device
        // apart; "_" is the signed-out partition.
        string storePartition = "_";
        if(!string.IsNullOrWhiteSpace(session?.MelneviaUserId))
        {
            ApplicationStorage = storageProvider.GetStorage(melneviaClientApp.Id, session!.MelneviaUserId);
            User = new UserReference()
            {
                Id = session.MelneviaUserId,
                DisplayName = session.DisplayName
            };
            storePartition = session!.MelneviaUserId;
            DataFeed = new Base.AppDataFeed(melneviaClientApp.Id, this);
        }
        // Takes the partition first and the app ID second, the reverse of the server storage call
        // above.
        DeviceStorage = clientStorageProvider.GetStorage(storePartition, melneviaClientApp.Id);
    }
    public IClient Client { get; set; }
    public IUserStorage ApplicationStorage { get; set; } = null!;
    public IUserStorage DeviceStorage { get; }
    /// <summary>
    /// Read on every access, so it reflects culture changes made after construction.
    /// </summary>
    public string CurrentCulture => cultureManager.Current;
    public async Task<IPayload?> RunAction(string applicationName, string actionName, IPayload? argument)
    {
        return await applicationRunner.RunAction(applicationName, actionName, argument);
    }

    public UserReference? User { get; } = null!;
    
    public IAppDataFeed DataFeed { get; protected set; }
    /// <summary>
    /// Always null.
    /// </summary>
    public ISharedStorageContext? SharedStorage => null;
}
