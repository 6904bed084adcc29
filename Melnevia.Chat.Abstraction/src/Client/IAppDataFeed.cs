/*
 * Declares how application payloads reach users: sent to one or several user ids, broadcast, or
 * fetched from a given user.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Melnevia.Chat.Abstraction.Client
{
    public interface IAppDataFeed
    {
        Task Send(IPayload data, string targetUserId);
        Task Send(IPayload data, IEnumerable<string> targetUserIds);
        Task<IPayload> Get(string fromUserId);
        Task Broadcast(IPayload data);
    }
}
