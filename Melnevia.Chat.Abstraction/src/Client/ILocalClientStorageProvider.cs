/*
 * Returns user storage for a user and application; here the user id comes before the application
 * id.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface ILocalClientStorageProvider
{
    IUserStorage GetStorage(string userId, string appId);
}
