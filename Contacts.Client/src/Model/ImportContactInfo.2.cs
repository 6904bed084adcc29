/*
 * Describes one contact offered for import, with flags for existing contact and public listing,
 * and an optional email.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Payloads;
using System.Text.Json.Serialization;

namespace Contacts.Client.Model
{
	public class ImportContactInfo
	{
		public Contact Contact { get; set; } = null;
		public bool IsAlreadyAContact { get; set; } = false;
		public bool IsVisibleInPublicDir { get; set; } = false;

		public string? FirstEmailInMelnevia { get; set; } = null;
	}
}
