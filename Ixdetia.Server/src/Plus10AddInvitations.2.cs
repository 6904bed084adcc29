/*
 * Request payload naming a target user and how many invitations to create.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Ixdetia.Server;

public class Plus10AddInvitations : BasePayload
{
    public string TargetMelneviaUserId { get; set; }
    public int TotalNumber { get; set; }
}
