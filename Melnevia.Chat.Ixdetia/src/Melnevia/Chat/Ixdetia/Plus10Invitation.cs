namespace Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using global::Ixdetia.Model;

public class Plus10Invitation: BasePayloadWithError, IEntity
{
    public string CustomMessage { get; set; }

    public string Id { get; set; }

    public string EmailAddres { get; set; } = string.Empty;

    /// <summary>
    /// A new invitation starts as NotUsed, the zero value, so an unset or default-deserialized
    /// state reads as unused.
    /// </summary>
    public Status State { get; set; } = Status.NotUsed;

    public string InvitationOwner { get; set; }

    /// <summary>
    /// The numeric values follow declaration order from zero, so reordering or inserting members
    /// changes the stored meaning of existing states.
    /// </summary>
    public enum Status
    {
        NotUsed = 0,
        Pending,
        Accepted,
        Rejected,
        Canceled,
        // Names the Plus10 apps use for the same states: a free slot, a sent invitation, a removed one.
        New = NotUsed,
        Available = NotUsed,
        Sent = Pending,
        VirtuallyRemoved = Canceled,
    }
}
