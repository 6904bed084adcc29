/*
 * Gives per-user, per-application storage; the user id comes before the application id.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface ILocalClientStorageProvider
{
    IUserStorage GetStorage(string userId, string appId);
}
