/*
 * Response payload carrying a list of contacts read from the device, or an error.
 */
using System.Collections.Generic;
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads
{
	public class DeviceContactsListResponse : BasePayloadWithError<List<Contact>>
	{
		public DeviceContactsListResponse()
		{
		}
	}

}
