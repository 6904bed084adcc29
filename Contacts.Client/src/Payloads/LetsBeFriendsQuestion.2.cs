/*
 * Payload naming the user a friendship question comes from; From starts as null.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class LetsBeFriendsQuestion : BasePayload
	{
		public UserReference From { get; set; } = null;
	}
}
