/*
 * Holds contacts from three sources: cached device storage, the device phone book and the server
 * address book. All merges the device contacts with the phone book, then merges that result with
 * the remote list, pairing entries by Id.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class ContactListResponse : BasePayloadWithError
	{
		public ContactsList DeviceContacts { get; set; } = new ContactsList();

		public ContactsList PhoneBook { get; set; } = new ContactsList();

		public ContactsList RemoteList { get; set; } = new ContactsList();

		
		public bool AllLoaded => DeviceContacts.LastUpdated.HasValue && PhoneBook.LastUpdated.HasValue && RemoteList.LastUpdated.HasValue;

		public ContactsList All()
		{
			var result = new ContactsList();
			var r = MergeList(DeviceContacts.D, PhoneBook.D);
			var w = MergeList(r, RemoteList.D);
			result.D.AddRange(w);

			return result;
		}

		/// <summary>
		/// Pairs each a entry with the first unmatched b entry of equal, non-blank Id and adds a
		/// clone of a merged with b. Unmatched a entries follow, then unmatched b entries. For a
		/// [1, blank] and b [1, 2], the result is [1+1, blank, 2].
		/// </summary>
		private List<Contact> MergeList(List<Contact> a, List<Contact> b)
		{
			var result = new List<Contact>();
			var matchedIndicesA = new HashSet<int>();
			var matchedIndicesB = new HashSet<int>();

			for (int i = 0; i < a.Count; i++)
			{
				for (int j = 0; j < b.Count; j++)
				{
					if (matchedIndicesB.Contains(j)) continue;

					if (Matches(a[i], b[j]))
					{
						var merged = a[i].Clone();
						merged.Merge(b[j]);
						result.Add(merged);
						matchedIndicesA.Add(i);
						matchedIndicesB.Add(j);
						break;
					}
				}
			}

			for (int i = 0; i < a.Count; i++)
				if (!matchedIndicesA.Contains(i))
					result.Add(a[i]);

			for (int j = 0; j < b.Count; j++)
				if (!matchedIndicesB.Contains(j))
					result.Add(b[j]);

			return result;
		}
		private bool Matches(Contact a, Contact b)
		{
			if (!string.IsNullOrWhiteSpace(a.Id) && a.Id == b.Id)
				return true;

			return false;
		}
	}
}
