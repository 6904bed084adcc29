/*
 * Wraps whatever is passed as Details under the logo inside a LogoPanel; Main uses it to show the
 * 404 text for unmatched URLs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components;

public partial class PublicMode : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.LogoPanel>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.Logo>(2);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(3, "\r\n    ");
            __builder2.AddContent(4, this.Details);
        }));
        __builder.CloseComponent();
    }
    
    /// <summary>
    /// Optional content shown after the logo; when it is not set, AddContent renders nothing and
    /// only the logo appears.
    /// </summary>
    [Parameter]  public RenderFragment Details { get; set; }
    
   
}
