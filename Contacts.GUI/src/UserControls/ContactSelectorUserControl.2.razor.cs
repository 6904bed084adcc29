/*
 * Lets a signed-in user pick a contact into a ContactSelector payload. On initialization it loads
 * the contact list through the dialog service and fetches pending invitation emails through a
 * named action; a signed-out user gets a login prompt and nothing loads. The list is built by
 * FilteredContacts, which keeps contacts matching Filter. Choosing one writes it into the
 * payload's D.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.GUI.Controls;
using Contacts.GUI.Pages;
using Contacts.GUI.ViewModels;
using Contacts.Model;
using Contacts.Model.Payloads;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Ixdetia.Model.Payloads;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Contacts.GUI.UserControls;

public partial class ContactSelectorUserControl : BasePayloadControlFatClient<Contacts.Model.Payloads.ContactSelector, ContactsApp>
{
    [Inject] private ITranslator<Contacts.Client.T> Translator { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

	public string Filter { get; set; } = string.Empty;

    private ContactListResponse ContactList = new ContactListResponse();
    private bool ShowAll { get; set; } = true;

    private List<string> invitiationEmails = new List<string>();

    /// <summary>
    /// Rebuilt on every access, so edits to Filter show at once. Sorting on IsNullOrWhiteSpace puts
    /// contacts with a non-blank Id first (false sorts before true), then orders by display name.
    /// </summary>
    private List<ContactView> FilteredContacts
        => ContactList
            .All()!.D!            
            .Where(Matched)
            .OrderBy(c => string.IsNullOrWhiteSpace(c.Id))
            .ThenBy(c=>c.DisplayName)
            .Select(c=> new ContactView() { Contact = c })
            .ToList() ?? [];

    protected override async Task OnInitializedAsync()
    {
        if (Context.Client.IsSignedIn)
        {
            ContactList = await AskForContacts();
            // If the result is not a BasePayloadWithError of string list, the cast yields null and
            // the invitation list stays empty; a null D also becomes empty.
            var invitationInfo = await Context.RunAction("Ixdetia.Client.Plus10App", "PendingInvitedEmails", null) as BasePayloadWithError<List<string>>;
            if (invitationInfo != null) {invitiationEmails = invitationInfo.D ?? [];}
        }
        else
        {
            DialogService.RequestLoginPrompt();                  
        }
        
    }

    bool Matched(Contact contact)
    {
        // A blank or whitespace-only filter matches every contact.
        if (string.IsNullOrWhiteSpace(Filter)) return true;

        // Case-insensitive substring test, so "ann" matches "Joanne".
        if (contact.DisplayName?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) return true;
        if (contact.Emails?.Any(e => e?.Data?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true) return true;
        // Phones are compared in their normalized form, not as typed.
        if (contact.Phones?.Any(e => e?.Normalized()?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true) return true;
        return false;
    }
    private async Task<ContactListResponse> AskForContacts()
    {
        var result = await DialogService.Handle(async () => await Application.AllowedToTakeContacts(Context));
        return result;
    }

    private async Task Select(Contact contact)
    {
        // Assumes Payload is set; nothing is awaited here, so the method completes synchronously.
        Payload!.D = contact;
    }
}
