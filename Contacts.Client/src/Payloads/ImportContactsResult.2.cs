/*
 * Response payload carrying import candidates as ImportContactInfo entries; the list starts empty.
 */
using Contacts.Client.Model;
using Melnevia.Chat.Abstraction.Base;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class ImportContactsResult : BasePayloadWithError
	{
		public List<ImportContactInfo> Contacts { get; set; } = new List<ImportContactInfo>();
	}
}
