/*
 * Holds a user's contacts under the fixed ContactsList id, with a nullable last-update timestamp
 * that Touch sets to the current UTC time.
 */
using System.Diagnostics;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Model;

public class ContactsList : BaseUserEntity<List<Contact>>
{
    public static string ContactsListId = "ContactsList";

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime? lastUpdated;

    public ContactsList()
    {
        Id = ContactsListId;
        D = new List<Contact>();
    }

    public DateTime? LastUpdated
    {
        get => lastUpdated;
        set => lastUpdated = value;
    }

    public void Touch()
    {
        LastUpdated = DateTime.UtcNow;
    }
}
