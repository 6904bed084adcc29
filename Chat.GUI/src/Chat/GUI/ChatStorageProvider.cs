/*
 * Builds a fresh ChatStorage per call from the given client and ids.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Chat.GUI;

class ChatStorageProvider : IChatStorageProvider
{
    public IUserStorage GetChatStorage(string chatId, string userId, string appId, IClient client) => new ChatStorage(client, chatId, userId, appId);
}
