/*
 * Draws the logo: a chat icon at 10em, followed by the word melnevia in a span with bottom margin.
 * It has no parameters or state, so every render emits the same markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Primitives;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Abstraction.Model;
using Melnevia.Chat.Client.Base.Pay.Controldata;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Logic.Chat;
using Melnevia.Chat.Client.Logic.Invite;
using Melnevia.Chat.Contacts.Client;
using System.Diagnostics.Metrics;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class Logo : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<OIcon>(0);
            builder.AddComponentParameter(1, "Name", "chat");
            builder.AddComponentParameter(2, "Size", "10em");
            builder.CloseComponent();
            // The line-break markup only adds whitespace between the icon and the label.
            builder.AddMarkupContent(3, "\r\n");
            builder.AddMarkupContent(4, "<span class=\"mb-4\">melnevia</span>");
        }
    }
}
