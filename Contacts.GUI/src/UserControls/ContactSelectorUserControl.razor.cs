/*
 * Renders a contact picker for a ContactSelector payload, showing one of three views. If the
 * payload is an error it shows the error, if it already holds a contact it shows that one entry,
 * and otherwise it shows a searchable list of contacts. OnInitializedAsync loads the contact list
 * and the pending invitation emails when the user is signed in, and asks for a login otherwise.
 * The search box writes Filter on every keystroke, so each re-render recomputes FilteredContacts
 * through Matched. Clicking Select stores the contact in Payload.D, which moves the next render to
 * the single-entry view.
 */
using Contacts.Client.Payloads;
using Contacts.GUI.Controls;
using Contacts.GUI.ViewModels;
using Contacts.Model;
using Contacts.Model.Payloads;

using Microsoft.AspNetCore.Components;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Common;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Contacts.GUI.UserControls;

public class ContactSelectorUserControl : BasePayloadControlFatClient<ContactSelector, Client.ContactsApp>
{
    [Inject]
    private ITranslator<Client.T> Translator { get; set; } = null!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    /// Starts as an empty response so that FilteredContacts has an object to read before
    /// OnInitializedAsync has replaced it.
    /// </summary>
    private ContactListResponse ContactList = new ContactListResponse();

    /// <summary>
    /// When true every filtered contact is rendered; when false only the first ten are rendered,
    /// and an expand button is added.
    /// </summary>
    bool ShowAll { get; set; } = true;

    /// <summary>
    /// Email strings with a pending invitation, filled in OnInitializedAsync; a contact whose
    /// emails contain one of them is marked pending and gets no Select button.
    /// </summary>
    List<string> invitiationEmails = new List<string>();


    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A null payload renders nothing at all, not even the serialized paragraph at the end.
        if (Payload is not null)
        {
            if (Payload!.IsError())
            {
                __builder.OpenComponent<global::Melnevia.Chat.Client.Controls.PayloadError>(0);
                __builder.AddComponentParameter(1, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Melnevia.Chat.Abstraction.Payloads.ITranslatableError>(Payload!));
                __builder.AddComponentParameter(2, "Translator", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Melnevia.Chat.Abstraction.ITranslator>(Translator));
                __builder.CloseComponent();
            }
            else if (Payload!.D is not null)
            {
                Contact c = Payload!.D!;
                // The contact counts as pending if any pending email string matches one of its
                // emails, as decided by Emails.Has.
                bool isInvitationPending = invitiationEmails.Any((e) => c.Emails.Has(new Email(e)));

                __builder.OpenComponent<ContactEntry>(3);
                __builder.AddComponentParameter(4, "c", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Contact>(c));
                __builder.AddComponentParameter(5, "isInvitationPending", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(isInvitationPending));
                __builder.AddComponentParameter(6, "Translator", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Melnevia.Chat.Abstraction.ITranslator>(Translator));
                __builder.CloseComponent();
            }
            else
            {
                List<ContactView> filtered = FilteredContacts;
                // The cap used when ShowAll is false: 25 filtered contacts give 10, and 4 give 4.
                int visibleCount = Math.Min(10, filtered.Count);

                // Builder: parent div for control layout
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "d-flex flex-column h-100 mt-1");
                __builder.AddAttribute(9, "style");

                // Top row: search
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "d-flex w-100 ");

                // Search label + input
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "input-group ");

                // Search icon label
                __builder.AddMarkupContent(14, "<label class=\"input-group-text \">🔍</label>\r\n                    ");

                // Search input
                __builder.OpenElement(15, "input");
                __builder.AddAttribute(16, "class", "form-control");
                __builder.AddAttribute(17, "placeholder", "");
                __builder.AddAttribute(18, "value", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(
                    Filter, null));
                // The binder assigns Filter on each input event, not on change, so the list
                // narrows while the user types.
                __builder.AddAttribute(19, "oninput", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
                    this, __value => Filter = __value, Filter, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();    // input
                __builder.CloseElement();      // input group


                __builder.CloseElement();  // row
                // Contact list (scrollable)

                __builder.AddMarkupContent(20, "\r\n            \r\n            ");

                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "flex-grow-1 overflow-y-auto mt-1");

                __builder.OpenElement(23, "ul");
                __builder.AddAttribute(24, "class", "list-group  ");

                // For example, with 25 matches ShowAll true renders all 25 rows, while ShowAll
                // false renders 10 rows plus the expand button below.
                int countToReand = visibleCount;
                if (ShowAll)
                {
                    countToReand = filtered.Count;
                }
                for (var i = 0; i < countToReand; i++)
                {
                    Contact c = filtered[i].Contact;
                    bool isInvitationPending = invitiationEmails.Any((e) => c.Emails.Has(new Email(e)));

                    __builder.OpenElement(25, "li");
                    __builder.AddAttribute(26, "class", "list-group-item  ");


                    __builder.OpenComponent<ContactEntry>(27);
                    __builder.AddComponentParameter(28, "c", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Contact>(c));
                    __builder.AddComponentParameter(29, "isInvitationPending", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(isInvitationPending));
                    __builder.AddComponentParameter(30, "Translator", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Melnevia.Chat.Abstraction.ITranslator>(Translator));
                    __builder.AddAttribute(31, "ChildContent", (RenderFragment)((__builder2) => {

                        // Only contacts that have an Id and no pending invitation can be selected;
                        // the others are listed without a button.
                        if (c.Id is not null && !isInvitationPending)
                        {
                            __builder2.OpenElement(32, "button");
                            __builder2.AddAttribute(33, "class", "btn btn-outline-light");
                            // Select writes the contact into Payload.D, so the next render takes
                            // the single-contact branch instead of the list.
                            __builder2.AddAttribute(34, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Select(c)));
                            __builder2.AddContent(35, Translator["select"]);
                            __builder2.CloseElement();
                        }
                    }));
                    __builder.CloseComponent();

                    __builder.CloseElement(); // li
                }


                __builder.CloseElement();   // ul

                // The button appears only when more than ten contacts match and the list is
                // collapsed; clicking it flips ShowAll, so it hides itself.
                if (filtered.Count > 10 && !ShowAll)
                {
                    __builder.OpenElement(36, "button");
                    __builder.AddAttribute(37, "class", "btn btn-outline-warning w-100");
                    __builder.AddAttribute(38, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ShowAll = !ShowAll));
                    __builder.AddContent(39, "...");
                    __builder.CloseElement(); // expand button
                }

                __builder.CloseElement(); // scrollable container
                __builder.CloseElement(); // control root

            }

            __builder.OpenElement(40, "p");
            // Rendered below every branch whenever a payload exists, showing the payload in
            // human-readable serialized form.
            __builder.AddContent(41, SerializationHelper.SerializeForHumans(Payload!));
            __builder.CloseElement();
        }
    }

    List<ContactView> FilteredContacts
    {
        // Rebuilt on every access: matching contacts are ordered by whether Id is blank, and false
        // sorts before true, so contacts with an Id come first, then by DisplayName. For example,
        // {Id null, "Ann"} and {Id "7", "Zed"} give Zed, then Ann.
        get => ContactList.All().D.Where(Matched).OrderBy(c => string.IsNullOrWhiteSpace(c.Id)).ThenBy(c => c.DisplayName).Select(c => new ContactView { Contact = c }).ToList() ?? new List<ContactView>();
    }

    protected override async Task OnInitializedAsync()
    {
        // A user who is not signed in gets a login prompt and keeps the empty ContactList and
        // invitation list.
        if (Context.Client.IsSignedIn)
        {
            ContactList = await AskForContacts();

            // The named action's result is used only if it is a BasePayload of a string list; any
            // other result leaves invitiationEmails empty, and a null D becomes an empty list.
            if (await Context.RunAction("Ixdetia.Client.Plus10App", "PendingInvitedEmails") is BasePayload<List<string?>> pendingEmailList)
            {
                invitiationEmails = pendingEmailList!.D ?? new List<string>();
            }
        }
        else
        {
            DialogService.RequestLoginPrompt();
        }
    }

    /// <summary>
    /// A blank or whitespace filter matches every contact; otherwise it is a case-insensitive
    /// substring test against the display name, then each email's Data, then each phone's
    /// normalized form, and the first hit wins.
    /// </summary>
    bool Matched(Contact contact)
    {
        if (string.IsNullOrWhiteSpace(Filter))
        {
            return true;
        }

        if (contact.DisplayName?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true)
        {
            return true;
        }

        // The null-conditional chain with == true treats a missing email list, a null email or
        // null Data as no match rather than throwing.
        if (contact.Emails?.Any(e => e?.Data?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) is true)
        {
            return true;
        }

        // Phones are compared in their Normalized form, so the filter text must appear in that
        // form to match.
        if (contact.Phones?.Any(e => e?.Normalized()?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) is true)
        {
            return true;
        }

        return false;
    }

    private async Task<ContactListResponse> AskForContacts()
    {
        // The permission call to AllowedToTakeContacts runs through DialogService.Handle, and its
        // response is returned unchanged as the new ContactList.
        ContactListResponse r = await DialogService.Handle<ContactListResponse>(async () => await Application.AllowedToTakeContacts(Context));
        return r;
    }

    private async Task Select(Contact contact)
    {
        Payload!.D = contact;
    }
}
