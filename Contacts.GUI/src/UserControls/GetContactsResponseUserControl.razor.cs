/*
 * Component that displays a GetContactsResponse payload for ContactsApp through the shared
 * fat-client payload base.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.Model;

using Microsoft.AspNetCore.Components;

using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Contacts.GUI.UserControls
{
    public partial class GetContactsResponseUserControl : BasePayloadControlFatClient<GetContactsResponse, ContactsApp>
    {
        public bool ShowAll { get; set; }

        /// <summary>
        /// Returns an empty string whatever contact is passed.
        /// </summary>
        public string GetInfo(Contact c)
        {
            return $"";
        }
    }
}
