/*
 * Client context offering application, device and shared storage, a data feed, and running another
 * application's action by name with a payload argument.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface IThinClientContext : IContext
{
    IUserStorage ApplicationStorage { get; }
    IUserStorage DeviceStorage { get; }
    Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument);
    ISharedStorageContext SharedStorage { get; }
    IAppDataFeed DataFeed { get; }
}
