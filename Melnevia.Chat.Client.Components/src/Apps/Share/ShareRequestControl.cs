/*
 * Lists the user's contacts for a pending share and sends the share to the one picked.
 */
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Components.Apps.Share;

public partial class ShareRequestControl : BasePayloadControlFatClient<ShareRequest, ShareApp>
{
    protected override async Task OnInitializedAsync()
    {
        // The contacts arrive nested two levels deep; ListOfContacts and ListD mirror that shape,
        // so D.D is the list itself.
        var c = await RunAction<ListOfContacts>("Contacts.Client.ContactsApp", "GetContacts", null);
        Users.AddRange(c.D.D);
    }

    public List<UserReference> Users { get; private set; } = new();

    private class ListOfContacts : Abstraction.IPayload
    {
        public string Culture { get; set; } = string.Empty;
        public ListD D { get; set; } = new ();
    }

    private class ListD
    {
        public List<UserReference> D { get; set; } = new();
    }

    /// <summary>
    /// Wraps the shared payload in an envelope and sends it, with its culture, to this one user
    /// through ShareApp's SendSharedData.
    /// </summary>
    public async Task Share(string userReference)
    {
        await RunAction("SendSharedData", new SendShareRequest()
        {
            Data = new PayloadEnvelope(Payload.Data),
            Culture = Payload.Culture,
            UserIds = new() { userReference },
        });
    }
}
