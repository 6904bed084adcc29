/*
 * Deep-copies a Contact by serializing and deserializing it, and returns a new empty Contact if
 * that yields null.
 */
using Contacts.Model;
using Melnevia.Chat.Common;

namespace Contacts.Client.Payloads
{
	public static class ContactHelpers
	{
		public static Contact Clone(this Contact contact) 
		{
			var result = SerializationHelper.Deserialize<Contact>(SerializationHelper.Serialize(contact));
			return result ?? new Contact();
		}
	}
}
