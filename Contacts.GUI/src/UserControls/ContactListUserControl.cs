/*
 * Renders a searchable contact list from the payload of the contacts app, with invite and chat
 * actions for each contact. OnInitializedAsync runs first. When the payload asks for a refresh, it
 * starts a background refresh whose result replaces Payload. For a signed-in user it also loads
 * the pending invitation emails that BuildRenderTree later checks against each contact.
 * BuildRenderTree chooses between an access prompt, a spinner, an error view and the list, which
 * it builds from FilteredContacts, filtered by Matched on the Filter text typed into the search
 * box; button clicks call AskForContacts and Invite, and chat links come from BuildChatToLink.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.GUI.ViewModels;
using Contacts.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Ixdetia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Contacts.GUI.UserControls
{
    public class ContactListUserControl : BasePayloadControlFatClient<ContactListResponse, ContactsApp>
    {
        [Inject]
        private ITranslator<T> Translator { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Builds nothing while Payload is null. Sequence numbers are fixed literals so Blazor's
        /// diff can match frames between renders; inside the loop every row reuses the same numbers
        /// 32 to 76, which is how repeated content is emitted from one source position.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (this.Payload != null)
            {
                if (Payload.IsError())
                {
                    // The noAccess code shows the reason text and a button that runs
                    // AskForContacts to ask for permission again.
                    if (Payload.Code == "noAccess")
                    {
                        __builder.OpenElement(0, "div");
                        __builder.AddAttribute(1, "class", "d-flex flex-column h-100 justify-content-center align-items-center ");
                        __builder.OpenElement(2, "div");
                        __builder.AddAttribute(3, "class", "p-3 text-warning-emphasis bg-warning-subtle border border-warning-subtle rounded-3 ");
                        __builder.AddContent(4, Translator["getContactsReason"]);
                        __builder.CloseElement();
                        __builder.OpenElement(5, "button");
                        __builder.AddAttribute(6, "class", "btn btn-outline-warning m-3");
                        __builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AskForContacts));
                        __builder.AddContent(8, Translator["loadContacts"]);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    else if (Payload.Code == "refreshNeeded")
                    {
                        __builder.OpenComponent<Center>(9);
                        __builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder2 =>
                        {
                            __builder2.OpenComponent<ProgressSpinner>(11);
                            __builder2.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }
                    else
                    {
                        // Any other error code is shown by the shared PayloadError component.
                        __builder.OpenComponent<PayloadError>(12);
                        __builder.AddComponentParameter(13, "Data", Payload);
                        __builder.AddComponentParameter(14, "Translator", Translator);
                        __builder.CloseComponent();
                    }
                }
                else
                {

                    // FilteredContacts is a property that rebuilds the list on each read, so it is
                    // read once here and reused for both the count and the rows.
                    var filtered = FilteredContacts;
                    // Example: with 25 matches MaxPreview is 10; with 4 matches it is 4, so the
                    // preview never indexes past the end of the list.
                    int MaxPreview = Math.Min(10, filtered.Count);

                    __builder.OpenElement(15, "div");
                    __builder.AddAttribute(16, "class", "d-flex flex-column h-100 mt-1");
                    __builder.AddAttribute(17, "style");
                    __builder.OpenElement(18, "div");
                    __builder.AddAttribute(19, "class", "d-flex w-100 ");
                    __builder.OpenElement(20, "div");
                    __builder.AddAttribute(21, "class", "input-group ");
                    __builder.AddMarkupContent(22, "<label class=\"input-group-text \">🔍</label>");
                    __builder.OpenElement(23, "input");
                    __builder.AddAttribute(24, "class", "form-control");
                    __builder.AddAttribute(25, "placeholder", "");
                    __builder.AddAttribute(26, "value", BindConverter.FormatValue(Filter));
                    // Binding on oninput rather than onchange updates Filter on every keystroke,
                    // so each key triggers a re-render that filters the list again.
                    __builder.AddAttribute(27, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => Filter = value, Filter));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();

                    __builder.OpenElement(28, "div");
                    __builder.AddAttribute(29, "class", "flex-grow-1 overflow-y-auto mt-1");
                    __builder.OpenElement(30, "ul");
                    __builder.AddAttribute(31, "class", "list-group  ");

                    // With ShowAll true every match is rendered; when it is false only the first
                    // MaxPreview rows are, e.g. 10 of 25.
                    var count = MaxPreview;
                    if (ShowAll)
                    {
                        count = filtered.Count;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        var contact = filtered[i].Contact;

                        // A contact counts as invited when any of its emails matches an address
                        // from the pending invitation list loaded at start-up; if the contact has
                        // no email list, the null check makes this false.
                        var invited = invitiationEmails.Any(e => contact.Emails?.Has(new(e)) == true);

                        __builder.OpenElement(32, "li");
                        __builder.AddAttribute(33, "class", "list-group-item  ");
                        __builder.OpenElement(34, "div");
                        __builder.AddAttribute(35, "class", "row w-100");
                        __builder.AddMarkupContent(36, "<div class=\"col-1 d-flex justify-content-center align-items-center flex-column \"></div>");
                        __builder.OpenElement(37, "div");
                        __builder.AddAttribute(38, "class", "col-11");

                        __builder.OpenElement(39, "div");
                        __builder.AddAttribute(40, "class", "row");
                        __builder.OpenElement(41, "div");
                        __builder.AddAttribute(42, "class", "col text-truncate");
                        __builder.OpenElement(43, "span");
                        __builder.AddAttribute(44, "class");
                        __builder.AddContent(45, contact.DisplayName);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();

                        __builder.OpenElement(46, "div");
                        __builder.AddAttribute(47, "class", "row text-truncate");
                        __builder.OpenElement(48, "div");
                        __builder.AddAttribute(49, "class", "col ");
                        // Shows the first email and, when there are more, a muted count of the
                        // rest; e.g. three emails render the first one followed by (+2). Phones
                        // below follow the same pattern.
                        if (contact.Emails?.Any() == true)
                        {
                            __builder.AddContent(50, contact.Emails.FirstOrDefault()?.Data);
                            if (contact.Emails.Count > 1)
                            {
                                __builder.OpenElement(51, "span");
                                __builder.AddAttribute(52, "class", "text-muted ");
                                __builder.AddContent(53, " (+");
                                __builder.AddContent(54, contact.Emails.Count - 1);
                                __builder.AddContent(55, ")");
                                __builder.CloseElement();
                            }
                        }
                        __builder.CloseElement();
                        __builder.OpenElement(56, "div");
                        __builder.AddAttribute(57, "class", "col text-truncate");
                        if (contact.Phones?.Any() == true)
                        {
                            __builder.AddContent(58, contact.Phones.FirstOrDefault()?.Data);
                            if (contact.Phones.Count > 1)
                            {
                                __builder.OpenElement(59, "span");
                                __builder.AddAttribute(60, "class", "text-muted text-truncate");
                                __builder.AddContent(61, " (+");
                                __builder.AddContent(62, contact.Phones.Count - 1);
                                __builder.AddContent(63, ")");
                                __builder.CloseElement();
                            }
                        }
                        __builder.CloseElement();
                        __builder.CloseElement();

                        // Action buttons appear only for a signed-in user.
                        if (Context.Client.IsSignedIn)
                        {
                            __builder.OpenElement(64, "div");
                            __builder.AddAttribute(65, "class", "btn-group btn-group-sm");
                            // A contact without an Id can be invited only if it has at least one
                            // email; without emails the button group stays empty. Once an
                            // invitation is pending, a badge replaces the invite button.
                            if (string.IsNullOrWhiteSpace(contact.Id))
                            {
                                if (contact.Emails?.Count > 0)
                                {
                                    if (!invited)
                                    {
                                        __builder.OpenElement(66, "button");
                                        __builder.AddAttribute(67, "class", "btn btn-outline-info");
                                        __builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Invite(contact)));
                                        __builder.AddContent(69, Translator["invite"]);
                                        __builder.CloseElement();
                                    }
                                    else
                                    {
                                        __builder.OpenElement(70, "span");
                                        __builder.AddAttribute(71, "class", "border border-1 border-success border-info-subtle p-1 rounded");
                                        __builder.AddContent(72, Translator["invitationPending"]);
                                        __builder.CloseElement();
                                    }
                                }
                            }
                            else
                            {
                                // Contacts with an Id get a link to the chat page addressed to
                                // that Id.
                                __builder.OpenElement(73, "a");
                                __builder.AddAttribute(74, "class", "btn btn-outline-light");
                                __builder.AddAttribute(75, "href", BuildChatToLink(contact));
                                __builder.AddContent(76, Translator["chat"]);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                        }

                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                    // The expand button is shown only when the list was capped, meaning more than
                    // 10 matches and ShowAll false; clicking flips ShowAll and re-renders with all
                    // rows.
                    if (filtered.Count > 10 && !ShowAll)
                    {
                        __builder.OpenElement(77, "button");
                        __builder.AddAttribute(78, "class", "btn btn-outline-warning w-100");
                        __builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ShowAll = !ShowAll; }));
                        __builder.AddContent(80, "...");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();

                }

            }

        }


        /// <summary>
        /// Contacts come from the payload, are filtered by Matched, then ordered so those with an
        /// Id come first (false sorts before true), each group sorted by DisplayName. A null
        /// Payload yields an empty list instead of null.
        /// </summary>
        private List<ContactView> FilteredContacts => Payload?
            .All()
            .D
            .Where(Matched)
            .OrderBy(c => string.IsNullOrWhiteSpace(c.Id))
            .ThenBy(c => c.DisplayName)
            .Select(c => new ContactView { Contact = c })
            .ToList() ?? [];




        /// <summary>
        /// Search text; an empty or whitespace value matches every contact.
        /// </summary>
        public string Filter { get; set; } = string.Empty;

        /// <summary>
        /// Starts true, so the full list is shown unless something sets it to false.
        /// </summary>
        private bool ShowAll { get; set; } = true;
        /// <summary>
        /// Email addresses with pending invitations. The list is empty until OnInitializedAsync
        /// loads it, and stays empty for signed-out users or when the action returns another
        /// payload type.
        /// </summary>
        private List<string> invitiationEmails = new();


        /// <summary>
        /// The refresh runs on a separate thread and is not awaited, so initialization goes on to
        /// load invitations while the spinner is shown.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            if (this.Payload != null &&
                this.Payload.Code == "refreshNeeded")
            {
                Thread t = new Thread(
                   async () =>
                   {
                       var result = await RunAction<ContactListResponse>("RefreshContactsCache");
                       // The result arrives off the renderer's thread, so Payload is set and
                       // StateHasChanged is called through InvokeAsync, which runs them on the
                       // component's dispatcher.
                       await InvokeAsync(() =>
                       {
                           this.Payload = result;
                           StateHasChanged();
                       });
                   });
                t.Start();
            }




            if (Context.Client.IsSignedIn)
            {
                // The as cast gives null when the action returns some other type, which leaves the
                // invitation list unchanged.
                var p =await Context.RunAction("Ixdetia.Client.Plus10App",  "PendingInvitedEmails") as BasePayload<List<string>>;


                if (p is not null)
                {
                    // A null list in the payload becomes an empty list, so the Any call in the
                    // render loop needs no null check.
                    invitiationEmails = p.D ?? [];
                }
            }
            else
            {
                // Signed-out users are asked to log in; the list still renders, but without action
                // buttons.
                DialogService.RequestLoginPrompt();
            }
        }

        /// <summary>
        /// Checks the name, then each email, then each normalized phone, returning true at the
        /// first case-insensitive substring hit. Example: the filter ann matches a contact named
        /// Joanna by name. Null names, lists or entries count as no match.
        /// </summary>
        private bool Matched(Contact contact)
        {
            if (string.IsNullOrWhiteSpace(Filter)) return true;

            // NAME

            if (contact.DisplayName?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true)
                return true;

            // EMAILS
            if (contact.Emails?.Any(e =>
                e?.Data?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true)
                return true;

            // PHONES
            if (contact.Phones?.Any(e =>
                e?.Normalized()?.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) == true) == true)
                return true;

            return false;
        }

        /// <summary>
        /// Starts from the current page address so its scheme, host and port are kept, then
        /// replaces the path with /chat and the query with talkTo set to the contact Id.
        /// </summary>
        private string BuildChatToLink(Contact c)
        {


            var uriBuilder = new UriBuilder(NavigationManager.Uri);
            uriBuilder.Path = "/chat";
            var q = new Dictionary<string, string>();
            q["talkTo"] = c.Id;

            // FormUrlEncodedContent encodes the key and value as form data, e.g. an Id of a b
            // becomes talkTo=a+b. The call blocks on Result so the method can stay synchronous for
            // use while building the render tree.
            var query = new FormUrlEncodedContent(q).ReadAsStringAsync().Result;

            uriBuilder.Query = query;
            return uriBuilder.ToString();
        }

        private async Task Invite(Contact c)
        {
            // The as cast leaves the invitation null if the action returns another type; the
            // contact and invitation are then passed together to ParentFrame.Show.
            var inv = await Context.RunAction("Ixdetia.Client.Plus10App", "CreateInvitation")  as Plus10Invitation;

            var req = new InviteCreatorRequest()
            {
                Contact = c,
                Invitation = inv
            };

            await ParentFrame.Show(req);
        }

        async Task AskForContacts()
        {
            // Data is cleared before the permission dialog, then set to whatever
            // DialogService.Handle returns from AllowedToTakeContacts.
            this.Data = null;

            var result = await DialogService.Handle(() =>
            {
                return Application.AllowedToTakeContacts(Context);
            });
            this.Data = result;
        }
    }
}
