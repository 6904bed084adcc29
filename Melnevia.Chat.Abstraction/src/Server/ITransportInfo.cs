namespace Melnevia.Chat.Abstraction.Server;

public interface ITransportInfo
{
    /// <summary>
    /// Device session token. You should use SignInResult for establishing reliable connection.
    /// </summary>
    string Token { get; set; }
    string UserId { get; set; }
    /// <summary>
    /// The sender's connection id, kept separate from the user id and the token.
    /// </summary>
    string SenderConnectionId { get; set; }
}
