/*
 * Response payload for a contact edit, built on a base payload generic over the contact model.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Base;

namespace Contacts.Client.Payloads
{
    public class EditContactResponse : BasePayloadWithError<Contacts.Model.Contact>
    {
        /// <summary>
        /// Sets D to an empty contact, so a new response never starts with it null.
        /// </summary>
        public EditContactResponse()
        {
            D = new Contacts.Model.Contact();
        }
    }
}
