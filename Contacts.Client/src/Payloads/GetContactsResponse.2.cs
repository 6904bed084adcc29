/*
 * Response payload with a nullable contact list, which stays null when loading fails.
 */
using System.Collections.Generic;
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads
{
	public class GetContactsResponse : BasePayloadWithError
	{
		public List<Contact>? ContactsList { get; set; }
	}
}
