/*
 * Supplies user storage scoped to a chat, user, app and client.
 */
namespace Melnevia.Chat.Abstraction.Client;


public interface IChatStorageProvider
{
    IUserStorage GetChatStorage(string chatId, string userId, string appId, IClient client);
}
