/*
 * Lets the user edit one email address for a contact: initialization copies the contact's first
 * email into a field, and saving writes that value back, sends the save action, then shows a
 * refreshed contact list.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.Model;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;

namespace Contacts.GUI.UserControls
{
    /// <summary>
    /// Edit a contact
    /// </summary>
    public partial class EditContactUserControl
    {
        /// <summary>
        /// Email of the contact
        /// </summary>
        private string Email { get; set; } = string.Empty;

        [Inject]
        private ITranslator<T> Translator { get; set; } = default!;

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Falls back to an empty string when there is no payload, no contact or no email.
            this.Email = Payload?.Contact?.Emails.FirstOrDefault()?.Data ?? string.Empty;

            base.OnInitialized();
        }

        /// <summary>
        /// Save the contact and show the refreshed contact list
        /// </summary>
        private async Task Save()
        {
            var contact = Payload.Contact;
            // Clearing first means only the edited address survives: a contact with two emails is
            // saved with one.
            contact.Emails.Clear();

            // A blank or whitespace-only entry saves the contact with no email at all.
            if (!string.IsNullOrWhiteSpace(Email))
            {
                contact.Emails.Add(new Email(Email));
            }

            var response = await RunAction<EditContactResponse>(nameof(ContactsApp.SaveContact), new EditContactRequest { Contact = contact });

            // The list is refreshed and shown only after a successful save; on error the form
            // stays open.
            if (!response.IsError())
            {
                var list = await RunAction<ContactListResponse>(nameof(ContactsApp.RefreshContactsCache), null);
                await ParentFrame.Show(list);
            }
        }
    }
}
