namespace Melnevia.Chat.Abstraction.Server;

public interface IUserEntity : IEntity
{
    /// <summary>
    ///     Unique id for user sign in authorization. Should not be contained caseous symbols like +,/,\,-,.
    /// </summary>
    string MelneviaUserId { get; set; }

    /// <summary>
    /// The entity is scoped by both the user id and the application id.
    /// </summary>
    string ApplicationId { get; set; }
}
