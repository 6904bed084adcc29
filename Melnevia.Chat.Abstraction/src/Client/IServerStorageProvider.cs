/*
 * Returns user storage for an application and user; here the application id comes first, the
 * reverse of the local provider.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IServerStorageProvider 
{
    IUserStorage GetStorage(string appId, string userId);
}
