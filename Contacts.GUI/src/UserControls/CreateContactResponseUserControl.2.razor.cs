/*
 * Code-behind for the create-contact response control: its base class binds a
 * CreateContactResponse payload to the contacts application, and it adds only an injected
 * translator.
 */
using Contacts.Client;
using Contacts.Client.Payloads;
using Contacts.GUI.Controls;
using Contacts.GUI.ViewModels;
using Contacts.Model.Payloads;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Contacts.GUI.UserControls;
public partial class CreateContactResponseUserControl : BasePayloadControlFatClient<CreateContactResponse, ContactsApp>
{
    [Inject] private ITranslator<Contacts.Client.T> Translator { get; set; } = null!;
}
