/*
 * Supplies user storage keyed by a user id and an app id.
 */
namespace Melnevia.Chat.Abstraction.Client;


public interface ISecureLocalStorageProvider
{
    IUserStorage GetStorage(string userId, string appId);
}
