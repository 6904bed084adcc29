/*
 * Request payload carrying the email address of someone to connect with; it is null until set.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class LetsConnectRequest : BasePayload
	{
		public string Email { get; set; } = null;
	}
}
