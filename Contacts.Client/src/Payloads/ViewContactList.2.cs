/*
 * Payload for showing contacts: a nullable contact list plus a flag for whether device contacts
 * are enabled.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class ViewContactList : BasePayloadWithError
	{
		public List<Contact>? ContactsList { get; set; }

		public bool EnabledDeviceContact { get; set; }
	}
}
