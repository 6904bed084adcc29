/*
 * One user session: user id, token, expiry with offset, and connection id.
 */
using System;

namespace Melnevia.Chat.Abstraction.Server;

public interface IMelneviaUserSession
{
    string MelneviaUserId { get; set; }
    string Token { get; set; }
    DateTimeOffset Expires { get; set; }
    string ConnectionId { get; set; }
}
