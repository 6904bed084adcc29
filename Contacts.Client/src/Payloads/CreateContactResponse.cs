/*
 * Response carrying a created contact; D starts as an empty Contact.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class CreateContactResponse :BasePayloadWithError<Contact>
{
    public CreateContactResponse()
    {
        D = new Contact();
    }
}
