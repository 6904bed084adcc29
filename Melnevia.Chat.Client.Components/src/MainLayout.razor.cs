/*
 * Layout used by Main for both routed and not-found views; it adds no markup of its own and
 * renders only the page body passed in as Body.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components;

public partial class MainLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, this.Body);
    }
}
