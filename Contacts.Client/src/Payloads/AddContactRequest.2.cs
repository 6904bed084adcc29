/*
 * Request payload carrying a user to add as a contact, plus a user id that defaults to empty.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models.Entities;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class AddContactRequest : BasePayload
	{
		public MelneviaUser Contact { get; set; }
		public string UserId { get; set; } = string.Empty;
	}
}
