/*
 * Request payload that carries the contact to be edited, on the shared base payload type.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Base;

namespace Contacts.Client.Payloads
{
    public class EditContactRequest : BasePayload
    {
        public Contacts.Model.Contact Contact { get; set; }
    }
}
