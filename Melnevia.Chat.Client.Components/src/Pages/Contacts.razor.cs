/*
 * Page for /contacts that renders the contacts app through the same RootAppControl host as /chat,
 * typed with ContactsApp. It keeps all of the host's default parameters, so no header or border
 * flags are set here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Contacts.Client;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/contacts")]
public partial class Contacts : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.RootAppControl<global::Contacts.Client.ContactsApp>>(0);
        __builder.CloseComponent();
    }
}
