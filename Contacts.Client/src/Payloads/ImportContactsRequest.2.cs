/*
 * Request payload with one flag, Allowed, which is false unless set.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class ImportContactsRequest : BasePayload
	{
		public bool Allowed { get; set; } = false;
	}
}
