/*
 * Routes /contacts to RootAppControl hosting ContactsApp and passes no parameters, unlike the chat
 * page, which sets ShowHeader and HandleBorder.
 */
using Contacts.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/contacts")]
public class Contacts : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RootAppControl<ContactsApp>>(0);
        builder.CloseComponent();
    }
}
