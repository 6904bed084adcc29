/*
 * Page for /chat that renders the chat app through the shared RootAppControl host, typed with
 * ChatApp and asking the host to show a header and handle the border.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/chat")]
public partial class Chat : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The generic argument selects which app type the host is given; the two flags are the
        // only settings this page changes from the host's defaults.
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.RootAppControl<global::Chat.Client.ChatApp>>(0);
        __builder.AddComponentParameter(1, "ShowHeader", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(2, "HandleBorder", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
    }
}
