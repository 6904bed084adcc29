using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Abstraction.Server;

public interface ICommsService
{
    /// <summary>
    /// The recipient is addressed by Melnevia user id, not by connection.
    /// </summary>
    Task Send(IPayload data, string melneviaUserId);
}
