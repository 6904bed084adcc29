/*
 * Renders a signed-in user's contact list as a searchable Blazor component, choosing a notice, a
 * spinner, an error view or the list itself from the loaded payload's state. On initialization it
 * may start a background cache refresh that later replaces the payload and re-renders. When signed
 * in, it also loads the emails that already have pending invitations. Each list row offers either
 * an invite button, a pending marker or a chat link. The filter text, the ShowAll flag and the
 * pending-email list are the shared state that every render reads.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.GUI.ViewModels;
using Contacts.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Requests;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Ixdetia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ContactView = Contacts.GUI.ViewModels.ContactView;

namespace Contacts.GUI.UserControls;

/// <summary>
/// The payload type is ContactListResponse; its Code, IsError() and All() decide which view is
/// rendered.
/// </summary>
public class ContactListUserControl : BasePayloadControlFatClient<ContactListResponse, ContactsApp>
{
    /// <summary>
    /// The search box is bound to this value, so each keystroke sets it and triggers a re-render
    /// that filters again.
    /// </summary>
    public string Filter { get; set; } = string.Empty;
    /// <summary>
    /// The translator supplies every visible label through keys such as "invite", "chat" and
    /// "loadContacts".
    /// </summary>
    [Inject]
    private ITranslator<Contacts.Client.T> Translator { get; set; } = null!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;
    /// <summary>
    /// While true, every matched contact is listed; when false, at most ten are listed.
    /// </summary>
    private bool ShowAll { get; set; } = true;


    /// <summary>
    /// Holds the emails with pending invitations, loaded once at initialization; rows whose contact
    /// has one of these emails show a pending marker instead of an invite button.
    /// </summary>
    private List<string> invitiationEmails = new();

    /// <summary>
    /// The integer sequence numbers are fixed per source position so Blazor can diff renders; each
    /// must stay unique and constant for its position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Nothing is rendered until a payload is present.
        if (Payload != null)
        {
            if (Payload.IsError())
            {
                // Access has not been granted yet, so a notice is shown with a button that calls
                // AskForContacts to request it.
                if (Payload.Code == "noAccess")
                {
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "d-flex flex-column h-100 justify-content-center align-items-center ");
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", "p-3 text-warning-emphasis bg-warning-subtle border border-warning-subtle rounded-3 ");
                    __builder.AddContent(4, Translator["getContactsReason"]);
                    __builder.CloseElement();
                    __builder.OpenElement(6, "button");
                    __builder.AddAttribute(7, "class", "btn btn-outline-warning m-3");
                    __builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AskForContacts));
                    __builder.AddContent(9, Translator["loadContacts"]);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else if (Payload.Code == "refreshNeeded")
                {
                    // Shows a spinner while the refresh started in OnInitializedAsync runs; once
                    // that refresh assigns a new payload, this branch is left.
                    __builder.OpenComponent<Center>(10);
                    __builder.AddAttribute(11, "ChildContent", (RenderFragment)(spinnerBuilder =>
                    {
                        spinnerBuilder.OpenComponent<ProgressSpinner>(12);
                        spinnerBuilder.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                else
                {
                    // Any other error code is handed to PayloadError along with the translator.
                    __builder.OpenComponent<PayloadError>(13);
                    __builder.AddComponentParameter(14, "Data", Payload);
                    __builder.AddComponentParameter(15, "Translator", Translator);
                    __builder.CloseComponent();
                }

            }
            else
            {
                // The property rebuilds and re-sorts the list on each access, so it is read once
                // per render.
                var filteredContacts = FilteredContacts;
                // Caps the row count at ten, e.g. 25 matches give 10 and 4 matches give 4.
                var numberToDisplay = Math.Min(10, filteredContacts.Count);
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "class", "d-flex flex-column h-100 mt-1");
                __builder.AddAttribute(18, "style");

                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", "d-flex w-100 ");
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "input-group ");
                __builder.AddMarkupContent(23, "<label class=\"input-group-text \">🔍</label>");
                __builder.OpenElement(24, "input");
                __builder.AddAttribute(25, "class", "form-control");
                __builder.AddAttribute(26, "placeholder", "");
                __builder.AddAttribute(27, "value", BindConverter.FormatValue(Filter));
                // Writes the typed text straight into Filter on every input event, not just on
                // change.
                __builder.AddAttribute(28, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => Filter = value, Filter));
                // Tells the renderer that this handler updates "value", so the browser's current
                // text is not overwritten by a stale value.
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(30, "div");
                __builder.AddAttribute(31, "class", "flex-grow-1 overflow-y-auto mt-1");
                __builder.OpenElement(32, "ul");
                __builder.AddAttribute(33, "class", "list-group  ");

                var numberToDisplay2 = numberToDisplay;
                if (ShowAll)
                {
                    // With ShowAll set, the ten-row cap is ignored and every match is rendered.
                    numberToDisplay2 = filteredContacts.Count;

                }

                for (int i = 0; i < numberToDisplay2; ++i)
                {
                    var c = filteredContacts[i].Contact;
                    // A contact counts as invited when its Emails collection Has an Email built
                    // from any pending address; a contact with null Emails never matches.
                    var hasInvitation = invitiationEmails.Any(e => c.Emails?.Has(new Email(e)) == true);
                    __builder.OpenElement(34, "li");
                    __builder.AddAttribute(35, "class", "list-group-item  ");
                    __builder.OpenElement(36, "div");
                    __builder.AddAttribute(37, "class", "row w-100");
                    __builder.AddMarkupContent(38, "<div class=\"col-1 d-flex justify-content-center align-items-center flex-column \"></div>");
                    __builder.OpenElement(39, "div");
                    __builder.AddAttribute(40, "class", "col-11");

                    __builder.OpenElement(41, "div");
                    __builder.AddAttribute(42, "class", "row");
                    __builder.OpenElement(43, "div");
                    __builder.AddAttribute(44, "class", "col text-truncate");
                    __builder.OpenElement(45, "span");
                    __builder.AddAttribute(46, "class");
                    __builder.AddContent(47, c.DisplayName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();

                    __builder.OpenElement(49, "div");
                    __builder.AddAttribute(50, "class", "row text-truncate");

                    __builder.OpenElement(51, "div");
                    __builder.AddAttribute(52, "class", "col ");
                    // The cell stays empty when the contact has no emails.
                    if (c.Emails?.Any() == true)
                    {
                        // Shows the first email, followed by a muted count of the others, e.g.
                        // three emails render the first one and " (+2)".
                        __builder.AddContent(53, c.Emails.FirstOrDefault()?.Data);
                        if (c.Emails.Count > 1)
                        {
                            __builder.OpenElement(54, "span");
                            __builder.AddAttribute(55, "class", "text-muted ");
                            __builder.AddContent(56, " (+");
                            __builder.AddContent(57, c.Emails.Count - 1);
                            __builder.AddContent(58, ")");
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();

                    __builder.OpenElement(60, "div");
                    __builder.AddAttribute(61, "class", "col text-truncate");
                    // Phones follow the same rule as emails: the first number is shown, plus "
                    // (+n)" for the remaining ones.
                    if (c.Phones?.Any() == true)
                    {
                        __builder.AddContent(62, c.Phones.FirstOrDefault()?.Data);
                        if (c.Phones.Count > 1)
                        {
                            __builder.OpenElement(63, "span");
                            __builder.AddAttribute(64, "class", "text-muted text-truncate");
                            __builder.AddContent(65, " (+");
                            __builder.AddContent(66, c.Phones.Count - 1);
                            __builder.AddContent(67, ")");
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();

                    // Action buttons appear only for a signed-in client.
                    if (Context.Client.IsSignedIn)
                    {
                        __builder.OpenElement(68, "div");
                        __builder.AddAttribute(69, "class", "btn-group btn-group-sm");
                        // A contact without an Id gets the invite path, and only when it has at
                        // least one email; a contact with an Id gets a chat link.
                        if (string.IsNullOrWhiteSpace(c.Id))
                        {
                            if (c.Emails?.Count > 0)
                            {
                                if (!hasInvitation)
                                {
                                    __builder.OpenElement(70, "button");
                                    __builder.AddAttribute(71, "class", "btn btn-outline-info");
                                    // The contact is captured per row, so each button invites its
                                    // own contact.
                                    __builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { await Invite(c); }));
                                    __builder.AddContent(73, Translator["invite"]);
                                    __builder.CloseElement();
                                }
                                else
                                {
                                    __builder.OpenElement(74, "span");
                                    __builder.AddAttribute(75, "class", "border border-1 border-success border-info-subtle p-1 rounded");
                                    __builder.AddContent(76, Translator["invitationPending"]);
                                    __builder.CloseElement();
                                }
                            }
                        }
                        else
                        {
                            __builder.OpenElement(77, "a");
                            __builder.AddAttribute(78, "class", "btn btn-outline-light");
                            __builder.AddAttribute(79, "href", BuildChatToLink(c));
                            __builder.AddContent(80, Translator["chat"]);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();

                }
                __builder.CloseElement();
                // The "..." toggle appears only when more than ten matches exist and the list is
                // currently capped; clicking it flips ShowAll.
                if (filteredContacts.Count > 10 && !ShowAll)
                {
                    __builder.OpenElement(81, "button");
                    __builder.AddAttribute(82, "class", "btn btn-outline-warning w-100");
                    __builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAll = !ShowAll));
                    __builder.AddContent(84, "...");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();

            }

        }
    }
    /// <summary>
    /// Filters with Matched and sorts on whether Id is blank, so contacts with an Id (false) come
    /// before those without (true). Ties are ordered by DisplayName. A null payload yields an empty
    /// list.
    /// </summary>
    private List<ContactView> FilteredContacts => Payload?.All().D.Where(Matched).OrderBy(c => string.IsNullOrWhiteSpace(c.Id)).ThenBy(c=>c.DisplayName).Select(c => new ContactView { Contact = c }).ToList() ?? new();

    protected override async Task OnInitializedAsync()
    {
        // Only a payload marked refreshNeeded starts the refresh; the spinner branch shows in the
        // meantime.
        if (Payload != null && Payload.Code == "refreshNeeded")
        {
            var thread = new Thread(async () =>
            {
                // Runs the "RefreshContactsCache" action off the render thread.
                var r = await RunAction<ContactListResponse>("RefreshContactsCache");
                // Assigning the payload and calling StateHasChanged must run on the component's
                // dispatcher, which is why they are wrapped in InvokeAsync.
                InvokeAsync(() =>
                {
                    Payload = r;
                    StateHasChanged();
                });
            });
            thread.Start();
        }
        if (Context.Client.IsSignedIn)
        {
            // The result is cast to a list payload; if it is another type, the as cast gives null
            // and the pending list keeps its previous value.
            var invitationInfo =
    await Context.RunAction("Ixdetia.Client.Plus10App", "PendingInvitedEmails") 
    as BasePayloadWithError<List<string>>;
            if(invitationInfo!=null)
                invitiationEmails = invitationInfo.D??new();
        }
        else
        {
            // A client that is not signed in is asked to log in, and no pending invitations are
            // loaded.
            DialogService.RequestLoginPrompt();
        }
    }
    async private Task AskForContacts()
    {
        // Data is cleared before the request and set to its outcome afterward, so the result of
        // the permission call replaces the previous data.
        Data = null!;
        // The permission request goes through DialogService.Handle, which wraps
        // Application.AllowedToTakeContacts for this context.
        var result = await DialogService.Handle<ContactListResponse>(async () =>
        {
            return await Application.AllowedToTakeContacts(Context);
        });
        Data = result;

    }
    private bool Matched(Model.Contact contact)
    {
        // An empty or whitespace filter matches every contact.
        if (string.IsNullOrWhiteSpace(Filter))
            return true;
        // Every check is a case-insensitive substring test, e.g. the filter "ann" matches the
        // display name "Joanna".
        if (contact.DisplayName?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true)
            return true;
        // Null email entries or null Data are skipped rather than thrown on.
        if (contact.Emails?.Any(e => e?.Data?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true)
            return true;

        // Phones are compared by their Normalized() form, not by the raw Data that the row
        // displays.
        if (contact.Phones?.Any(e => e?.Normalized()?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true)
            return true;


        return false;
    }
    private string BuildChatToLink(Contact c)
    {
        // Starts from the current page address, so the scheme, host and port are kept.
        var uriBuilder = new UriBuilder(NavigationManager.Uri);
        // Both the path and the query are replaced, so any query parameters already on the page
        // are dropped.
        uriBuilder.Path = "/chat";
        // Form encoding escapes the Id, e.g. an Id of "a b" becomes "talkTo=a+b".
        uriBuilder.Query = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["talkTo"] = c.Id
        }).ReadAsStringAsync().Result;
        return uriBuilder.ToString();
    }
    /// <summary>
    /// Creates an invitation through the Ixdetia app and hands it, together with the contact, to the
    /// parent frame. The pending marker is refreshed only when the component initializes again.
    /// </summary>
    private async Task Invite(Contact c)
    {
        // The as cast gives null when the action returns something other than a Plus10Invitation.
        var invitation = await Context.RunAction("Ixdetia.Client.Plus10App", "CreateInvitation") as Plus10Invitation;
        var request = new InviteCreatorRequest
        {
            Contact = c,
            Invitation = invitation!
        };
        // The request is shown in the parent frame, which must be set, because ! performs no check
        // on it.
        await this.ParentFrame!.Show(request);
    }
}
