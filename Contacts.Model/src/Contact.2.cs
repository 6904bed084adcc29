/*
 * Represents a contact that can absorb another contact's data: Merge fills an empty or whitespace
 * Id or DisplayName from the other contact and appends the emails and phone numbers it lacks.
 */
using Melnevia.Chat.Abstraction.Models;

namespace Contacts.Model;

public class Contact : UserReference
{
    public void Merge(Contact contact)
    {
        if (string.IsNullOrWhiteSpace(Id))
        {
            Id = contact.Id;
        }

        if (string.IsNullOrWhiteSpace(DisplayName))
        {
            DisplayName = contact.DisplayName;
        }

        foreach (var email in contact.Emails)
        {
            // Adds only when no existing entry has an identical Data string, so merging the same
            // contact twice does not duplicate details.
            if (Emails.All(x => x.Data != email.Data))
            {
                Emails.Add(email);
            }
        }

        foreach (var phone in contact.Phones)
        {
            if (Phones.All(x => x.Data != phone.Data))
            {
                Phones.Add(phone);
            }
        }
    }

    public BaseContactDetailList<Email> Emails { get; set; } = [];
    public List<Phone> Phones { get; set; } = [];
}
