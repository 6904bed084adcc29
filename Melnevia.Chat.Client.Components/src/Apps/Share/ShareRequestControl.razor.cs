/*
 * Shows a share request's payload with a list of the user's contacts, each with a button that
 * shares the payload with that contact. OnInitializedAsync fetches contacts by running another
 * app's GetContacts action and fills Users, which BuildRenderTree reads on each render. A click
 * calls Share, which runs the SendSharedData action with the payload's data, its culture and the
 * chosen user ID.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Apps.Share;

public partial class ShareRequestControl : BasePayloadControlFatClient<ShareRequest, ShareApp>
{

    /// <summary>
    /// Rows appear only after this call completes and the component renders again; contacts are
    /// appended to Users, not replacing them.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        ListOfContacts contacts = await this.RunAction<ListOfContacts>("Contacts.Client.ContactsApp", "GetContacts", null);
        Users.AddRange(contacts.D.D);
    }

    /// <summary>
    /// Private shapes matching the result as it is read, contacts.D.D: a wrapper whose D holds a
    /// list also named D.
    /// </summary>
    private class ListOfContacts : IPayload
    {
        public string Culture { get; set; } = string.Empty;
        public ListD D { get; set; } = new ListD();
    }

    private class ListD
    {
        public List<UserReference> D { get; set; } = new List<UserReference>();
    }

    public List<UserReference> Users { get; private set; } = new List<UserReference>();

    /// <summary>
    /// Each call shares with exactly one user, wrapping the payload's Data in a new envelope.
    /// </summary>
    public async Task Share(string userReference)
    {
        await RunAction("SendSharedData", new SendShareRequest
        {
            Data = new PayloadEnvelope(Payload.Data),
            Culture = Payload.Culture,
            UserIds = new List<string>
            {
                userReference
            }
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container mt-4 mb-4");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");
        builder.AddMarkupContent(4, "<div class=\"card-header bg-primary text-white\"></div>\r\n        ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card-body");
        builder.AddContent(7, Payload?.ToString());
        builder.AddMarkupContent(8, "\r\n            ");

        builder.OpenElement(9, "ul");
        builder.AddAttribute(10, "class", "list-group list-group-flush");

        foreach (UserReference user in Users)
        {
            // The ID is copied into a local so each button's handler sends to its own row's
            // contact.
            string userId = user.Id;

            builder.OpenElement(11, "li");
            builder.AddAttribute(12, "class", "list-group-item");
            builder.AddContent(13, user.DisplayName);
            builder.AddMarkupContent(14, "\r\n                        ");

            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "class", "btn btn-sm btn-primary float-end");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Share(userId)));
            // The button label comes from the app's translator under the key Send.
            builder.AddContent(18, App.Translator["Send"]);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

}
