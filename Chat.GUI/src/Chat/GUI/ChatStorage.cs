/*
 * Reads, writes and deletes typed user entities as app data on the chat server, tagging every
 * request with the conversation and application ids fixed at construction. Get and Store await a
 * typed response, while Remove only sends.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Chat.Model;

namespace Chat.GUI;

/// <summary>
/// Provides chat-scoped storage for user entities. Forwards all operations to the chat server
/// with the appropriate conversation and application identifiers.
/// </summary>
public class ChatStorage : IUserStorage
{
    private readonly IClient _client;
    private readonly string _chatId;
    private readonly string _userId;
    private readonly string _appId;


    public ChatStorage(IClient client, string chatId, string userId, string appId)
    {
        _client = client;
        _chatId = chatId;
        _userId = userId;
        _appId = appId;
    }

    async Task<T?> IUserStorage.Get<T>(string id) where T : class
    {
        // Get has no instance to pass, so the type is attached through the generic ForType<T>
        // rather than ForEntity.
        FindAppDataRequest request = new FindAppDataRequest { ConversationId = _chatId, ApplicationId = _appId, Id = id }.ForType<T>();
        var result = await _client.Request<FindAppDataResponse>(request);
        // A missing response yields null rather than an exception, unlike Store.
        return result?.TypedData<T>();
    }

    async Task IUserStorage.Remove<T>(string id)
    {
        RemoveAppDataRequest request = new RemoveAppDataRequest { ConversationId = _chatId, ApplicationId = _appId, Id = id }.ForEntity<T>();
        await _client.Send(request);
    }

    async Task<IPayloadWithErrorAndId> IUserStorage.Store<T>(T data)
    {
        StoreAppDataRequest request = new StoreAppDataRequest { ConversationId = _chatId, ApplicationId = _appId }.ForEntity(data);
        var result = await _client.Request<StoreAppDataResponse>(request);
        // A null response becomes an exception, so callers of Store always get a non-null result
        // carrying its error and id.
        if (result is null)
        {
            throw new InvalidOperationException("Failed to store chat app data: no response from server.");
        }
        return result;
    }
}
