/*
 * Payload that wraps a list of Plus10Invitation entries.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;

public class Plus10ListInvitations : BasePayload
{
    /// <summary>
    /// The list starts empty rather than null, so new instances can be added to straight away.
    /// </summary>
    public List<Plus10Invitation> Invitations { get; set; } = new List<Plus10Invitation>();
}
