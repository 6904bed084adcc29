/*
 * Invitation tallies for one owner, with Sent and Accepted counts.
 */
namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;

public class Plus10InvitationsSummary : BasePayloadWithError
{
    public int Sent { get; set; }

    /// <summary>
    /// Available is nullable, so it can stay unset while the other counts are zero.
    /// </summary>
    public int? Available { get; set; }

    public int Accepted { get; set; }

    public string Owner { get; set; }
}
