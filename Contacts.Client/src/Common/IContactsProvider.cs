/*
 * Abstracts the device phone book: a permission check, a permission request and a full read.
 */
using Contacts.Model;

namespace Contacts.Client.Common;

public interface IContactsProvider
{
    Task<List<Contact>?> GetAllContacts();
    Task<bool> IsReadingAllowed();
    Task<bool> Request();
}
