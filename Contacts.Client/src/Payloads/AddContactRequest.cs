/*
 * Request payload naming a user to add; Contact may be null, and UserId defaults to empty.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models.Entities;

namespace Contacts.Client.Payloads;

public class AddContactRequest : BasePayload
{
    public MelneviaUser? Contact { get; set; }
    public string UserId { get; set; } = string.Empty;
}
