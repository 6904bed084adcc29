/*
 * Sends payloads to users under an app's feed identity by running the "SendFeedPayload" action of
 * "Chat.Client.ChatApp" through the thin-client context. Each payload is serialized to JSON,
 * wrapped in a SecuredData, and tagged with a feed user id built from the app id.
 */
using System.Text.Json;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public class AppDataFeed : IAppDataFeed
{
    private readonly string _appId;
    private readonly IThinClientContext _context;

    public AppDataFeed(string appId, IThinClientContext context)
    {
        _appId = appId;
        _context = context;
    }

    /// <summary>
    /// For an app id of "notes" this gives "feed-notes".
    /// </summary>
    private string FeedUserId => $"feed-{_appId}";

    public Task Send(IPayload data, string targetUserId) => SendInternal(data, targetUserId);

    public async Task Send(IPayload data, IEnumerable<string> targetUserIds)
    {
        // Targets are sent one at a time, each awaited before the next, so an exception from one
        // send stops the remaining targets.
        foreach (var userId in targetUserIds)
            await SendInternal(data, userId);
    }

    private Task SendInternal(IPayload data, string targetUserId)
    {
        // Serializes with the default JsonSerializer options, not the TypeResolverSingleton
        // options that SerializationHelper uses.
        return _context.RunAction("Chat.Client.ChatApp", "SendFeedPayload",
            new SendFeedPayloadRequest
            {
                TargetUserId = targetUserId,
                FeedUserId = FeedUserId,
                D = new SecuredData
                {
                    C = JsonSerializer.Serialize(data)
                }
            });
    }

    public Task<IPayload> Get(string fromUserId) => throw new NotImplementedException();

    public Task Broadcast(IPayload data) => throw new NotImplementedException("Broadcast requires PublicChannel (#244)");
}
