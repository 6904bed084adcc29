/*
 * Sends an app's payloads to chat users by running the client action SendFeedPayload of
 * Chat.Client.ChatApp through the thin client context. Each payload travels as JSON inside a
 * SecuredData and is marked as coming from the app's feed user. Sending to several users makes
 * these calls one after another, awaiting each.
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
    /// The feed's sender identity comes from the app id: an app id of "notes" gives "feed-notes".
    /// </summary>
    private string FeedUserId => $"feed-{_appId}";

    public Task Send(IPayload data, string targetUserId)
    {
        return SendInternal(data, targetUserId);
    }

    public async Task Send(IPayload data, IEnumerable<string> targetUserIds)
    {
        
        // Users are sent to in enumeration order, one awaited call at a time. If one send fails,
        // the loop stops and later users don't get the payload.
        foreach (var targetUserId in targetUserIds)
        {
            await SendInternal(data, targetUserId);
        }
    }

    private Task SendInternal(IPayload data, string targetUserId)
    {
        // The payload is serialized with the serializer's default options, not the resolver's
        // options, by its own type, so the members of the app's payload are sent.
        return _context.RunAction("Chat.Client.ChatApp", "SendFeedPayload", new SendFeedPayloadRequest()
        {
            TargetUserId = targetUserId,
            FeedUserId = FeedUserId,
            D = new SecuredData()
            {
                C = JsonSerializer.Serialize(data, data.GetType())
            }
        });
    }

    public Task<IPayload?> Get(string fromUserId)
    {
        throw new NotImplementedException();
    }

    public Task Broadcast(IPayload data)
    {
        throw new NotImplementedException("Broadcast requires PublicChannel (#244)");
    }
}
