/*
 * Contact extends UserReference with emails and phones, and Merge folds another contact into this
 * one. ContactsList is a per-user entity with a fixed id that stores contacts and a LastUpdated
 * time stamped by Touch.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;

namespace Contacts.Model;

public class Contact : UserReference
{
    public BaseContactDetailList<Email> Emails { get; set; } = [];
    public List<Phone> Phones { get; set; } = [];
    public void Merge(Contact contact)
    {
        // Fields already filled on this contact win; only blank ones take the other contact's
        // values.
        if (string.IsNullOrWhiteSpace(Id)) Id = contact.Id;
        if (string.IsNullOrWhiteSpace(DisplayName)) DisplayName = contact.DisplayName;

        foreach (var email in contact.Emails)
        {
            if (Emails.All(x => x.Data != email.Data))
                Emails.Add(email);
        }

        foreach (var phone in contact.Phones)
        {
            if (Phones.All(x => x.Data != phone.Data))
                Phones.Add(phone);
        }
    }
}


public class ContactsList : BaseUserEntity<List<Contact>>
{
    public ContactsList()
    {
        Id = ContactsListId;
        D = [];
    }


    public DateTime? LastUpdated { get; set; }
    /// <summary>
    /// Stores UTC time.
    /// </summary>
    public void Touch() => LastUpdated = DateTime.UtcNow;
    public static string ContactsListId = nameof(ContactsList);
}

public class ContactsListPayload : BasePayload<ContactsList>;

public enum ContactDetailType
{
    Unspecified,
    Home,
    Work,
}
