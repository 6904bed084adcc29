/*
 * Before first render, copies the contact's first email address into the invitation carried by the
 * payload.
 */
using System.Linq;
using System.Threading.Tasks;

using Contacts.Client;
using Contacts.GUI.ViewModels;

using Microsoft.AspNetCore.Components;

using Melnevia.Chat.Abstraction.Models;

using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Contacts.GUI.UserControls
{
    public partial class InvitationRequestUserControl : BasePayloadControlFatClient<InviteCreatorRequest, ContactsApp>
    {
        protected override Task OnInitializedAsync()
        {
            var inv = this.Payload.Invitation;
            // Each null-conditional step yields null when the contact, its email list or the first
            // entry is missing, and an empty list does the same.
            var em = this.Payload.Contact?.Emails?.FirstOrDefault()?.Data;

            // Falls back to an empty string rather than null, so the address field always holds a
            // string.
            inv.EmailAddres = em ?? "";

            return Task.CompletedTask;
        }
    }
}
