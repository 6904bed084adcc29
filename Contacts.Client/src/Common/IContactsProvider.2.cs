/*
 * Abstracts the device contact store: a permission check, a permission request and reading all
 * contacts.
 */
using Contacts.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Contacts.Client.Common
{
	public interface IContactsProvider
	{
		Task<List<Contact>> GetAllContacts();
		Task<bool> IsReadingAllowed();
		Task<bool> Request();
	}
}
