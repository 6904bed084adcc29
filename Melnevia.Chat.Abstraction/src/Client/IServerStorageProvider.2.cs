/*
 * Server storage lookup whose argument order is application id then user id, the reverse of
 * ILocalClientStorageProvider.GetStorage.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IServerStorageProvider
{
    IUserStorage GetStorage(string appId, string userId);
}
