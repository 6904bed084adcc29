/*
 * Response payload whose data starts as an empty Contact rather than null.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads
{
	public class CreateContactResponse : BasePayloadWithError<Contact>
	{
		public CreateContactResponse()
		{
			D = new Contact();
		}
	}
}
