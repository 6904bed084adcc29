/*
 * Payload carrying, in From, the UserReference of the user who sends it.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;

namespace Contacts.Client.Payloads;

public class LetsBeFriendsQuestion : BasePayload
{
    public UserReference From { get; set; }
}
