/*
 * Entity owned by a user within an application. Both owner ids start as empty strings, and Id
 * starts as the passed default or null.
 */
namespace Melnevia.Chat.Abstraction.Base;
using Server;

public class BaseUserEntity : BaseEntity, IUserEntity
{
    public string MelneviaUserId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;

    public BaseUserEntity()
    {
    }

    public BaseUserEntity(string? defaultIdValue = null) : base(defaultIdValue)
    {
    }
}
