/*
 * An entity owned by one user within one application.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IUserEntity:IEntity
{
    string MelneviaUserId { get; set; }
    string ApplicationId { get; set; }
}
