using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Blazor component that renders a small Bootstrap spinner while giving a user 
/// the impression that work is in progress.
/// </summary>
public class ProgressSpinner : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The visually hidden text gives screen readers a label, and role="status" lets them
        // announce it.
        builder.AddMarkupContent(0, "<div class=\"spinner-grow\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
    }
}
