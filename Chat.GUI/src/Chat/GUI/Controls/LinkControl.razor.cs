/*
 * Renders a small outlined button-styled anchor around ChildContent. Clicking it navigates to the
 * chat page for the conversation named by ChatRef.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Chat.GUI.Controls;

public class LinkControl : ComponentBase
{
    [Parameter]
    public string ChatRef { get; set; } = "";

    [Parameter]
    public RenderFragment ChildContent { get; set; } = null;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null;

    private void Callback()
    {
        // forceLoad true makes a full page load, so the query-driven components initialize again.
        // ChatRef is inserted as-is, for example "abc" gives "/chat?chatId=abc".
        NavigationManager.NavigateTo(@$"/chat?chatId={ChatRef}", true);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "a");
        __builder.AddAttribute(1, "class", "btn btn-sm btn-outline-info");
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Callback));
        __builder.AddContent(3, ChildContent);
        __builder.CloseElement();
    }
}
