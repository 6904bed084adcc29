/*
 * Carries the three contact sources that a refresh gathers and merges them into one list. All()
 * merges DeviceContacts with PhoneBook, then merges that result with RemoteList, pairing entries
 * by Id.
 */
using Contacts.Model;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class ContactListResponse : BasePayloadWithError
{
    public ContactsList DeviceContacts { get; set; } = new();
    public ContactsList PhoneBook { get; set; } = new();
    public ContactsList RemoteList { get; set; } = new();
    /// <summary>
    /// True only when each of the three lists has a LastUpdated value.
    /// </summary>
    public bool AllLoaded => DeviceContacts.LastUpdated.HasValue &&
                             PhoneBook.LastUpdated.HasValue &&
                             RemoteList.LastUpdated.HasValue;

    public ContactsList All()
    {
        var contactList = new ContactsList();
        var a = MergeList(DeviceContacts.D, PhoneBook.D);
        var b = MergeList(a, RemoteList.D);
        contactList.D.AddRange(b);
        return contactList;
    }

    /// <summary>
    /// Each entry of a pairs with the first unused entry of b that has the same Id, and the pair
    /// becomes a clone of a's entry with b's entry merged in. The unpaired entries follow, a's
    /// first and then b's, as the original objects. Example: with a=[A1, X] and b=[B1, C1], where
    /// the digits are Ids, the result is [A1+B1, X, C1].
    /// </summary>
    private List<Contact> MergeList(List<Contact> a, List<Contact> b)
    {
        List<Contact> result = new();
        HashSet<int> usedA = [];
        HashSet<int> usedB = [];

        // Pair up matching contacts from both lists
        for (int i = 0; i < a.Count; i++)
        {
            for (int j = 0; j < b.Count; j++)
            {
                if (!usedB.Contains(j) && Matches(a[i], b[j]))
                {
                    // Merge the matched contacts
                    var merged = a[i].Clone();
                    merged.Merge(b[j]);
                    result.Add(merged);
                    usedA.Add(i);
                    usedB.Add(j);
                    break;
                }
            }
        }

        // Add unmatched contacts from a
        for (int i = 0; i < a.Count; i++)
        {
            if (!usedA.Contains(i))
            {
                result.Add(a[i]);
            }
        }

        // Add unmatched contacts from b
        for (int j = 0; j < b.Count; j++)
        {
            if (!usedB.Contains(j))
            {
                result.Add(b[j]);
            }
        }

        return result;
    }

    /// <summary>
    /// A blank Id never matches; Ids are compared exactly, with case included.
    /// </summary>
    private bool Matches(Contact a, Contact b)
    {
        // Match by Id
        if (!string.IsNullOrWhiteSpace(a.Id) && a.Id == b.Id)
        {
            return true;
        }
        return false;
    }
}
