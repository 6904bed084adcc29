/*
 * Gives an application its own storage, device storage, shared storage and a data feed, and runs
 * another application's action by name with an optional argument.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IThinClientContext : IContext
{
    IUserStorage ApplicationStorage { get; }
    IUserStorage DeviceStorage { get; }
    Task<IPayload> RunAction(string applicationName, string actionName, IPayload? argument = null);
    IAppDataFeed DataFeed { get; }
    ISharedStorageContext SharedStorage { get; }
}
