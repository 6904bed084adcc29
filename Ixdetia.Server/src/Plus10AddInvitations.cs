/*
 * Request payload asking for TotalNumber new invitations for TargetMelneviaUserId.
 */
namespace Ixdetia.Server;

using Melnevia.Chat.Abstraction.Base;

public class Plus10AddInvitations : BasePayload
{
    public string TargetMelneviaUserId { get; set; }

    public int TotalNumber { get; set; }
}
