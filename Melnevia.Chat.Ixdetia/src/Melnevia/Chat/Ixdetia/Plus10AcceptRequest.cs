/*
 * Payload that carries an entity Id along with an email, a creator and a display name.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using global::Ixdetia.Model;

public class Plus10AcceptRequest : BasePayload, IEntity
{
    public string Id { get; set; }

    /// <summary>
    /// Email starts as an empty string rather than null, while Creator, DisplayName and Id stay
    /// null until they are set.
    /// </summary>
    public string Email { get; set; } = string.Empty;
    public string Creator { get; set; }

    public string DisplayName { get; set; }
}
