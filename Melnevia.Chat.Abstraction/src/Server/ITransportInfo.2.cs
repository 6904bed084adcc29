/*
 * Carries the token, user id and sender connection id for transport.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface ITransportInfo
{
    string Token { get; set; }
    string UserId { get; set; }
    string SenderConnectionId { get; set; }
}
