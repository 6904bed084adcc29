/*
 * Stores one user's address book as an entity created with the fixed AddressBookId as its id,
 * holding its contacts plus the owning user and application ids.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Server;

namespace Contacts.Model;

public class AddressBook : BaseEntity, IUserEntity
{
    public const string AddressBookId = "address-book";

    public List<Contact> Persons { get; set; } = [];
    public string MelneviaUserId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;

    /// <summary>
    /// Constructor für Serialisierung.
    /// </summary>
    public AddressBook() : base(AddressBookId)
    {
    }
}
