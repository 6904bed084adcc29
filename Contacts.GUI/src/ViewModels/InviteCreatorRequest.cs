/*
 * Payload that pairs a contact with the invitation being created for it.
 */
using Contacts.Client;
using Contacts.Model;

using Melnevia.Chat.Ixdetia;

using Melnevia.Chat.Abstraction.Base;

namespace Contacts.GUI.ViewModels
{
    public class InviteCreatorRequest : BasePayload
    {
        public Contact Contact { get; set; } = null!;
        /// <summary>
        /// The invitation control writes the contact's email address into this object.
        /// </summary>
        public Plus10Invitation Invitation { get; set; } = null!;
    }
}
