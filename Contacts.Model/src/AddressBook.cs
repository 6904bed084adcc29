/*
 * Address book entity for one user and application, holding a list of contacts and built with one
 * fixed id.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Server;

namespace Contacts.Model;

public class AddressBook: BaseEntity, IUserEntity
{
    /// <summary>
    /// Every instance passes the constant AddressBookId to the base constructor, so all address
    /// books start with the same id.
    /// </summary>
    public AddressBook() : base(AddressBookId)
    {
    }

    public const string AddressBookId = "address-book";
    public List<Contact> Persons { get; set; } = [];
    public string MelneviaUserId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
}
