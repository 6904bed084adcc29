/*
 * Renders a centered toolbar with a home button and, on debug instances, a link to the tester
 * page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components;

public partial class PublicToolBarControl : ComponentBase
{
    [Inject] private IInstanceInfo InstanceInfo { get; set; } = null!;
    [Inject] private IAutoStart MelneviaClientAutoStart { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex mt-1 align-content-center justify-content-center");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-12 col-lg-4 d-flex justify-content-evenly");

        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "class", "btn btn-sm btn-outline-primary");
        // The callback is created with this component as receiver, so the component re-renders
        // after Home runs.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Home));
        builder.OpenComponent<OIcon>(7);
        builder.AddComponentParameter(8, "Name", "home");
        builder.AddComponentParameter(9, "Size", "2em");
        builder.CloseComponent();
        builder.CloseElement();

        // The debug link's sequence numbers, 10 to 15, are fixed whether or not this block runs,
        // which keeps the renderer's diff consistent across renders.
        if (InstanceInfo.IsDebug)
        {
            builder.OpenElement(10, "a");
            builder.AddAttribute(11, "href", "/tester");
            builder.AddAttribute(12, "class", "btn btn-sm btn-outline-primary");
            builder.OpenComponent<OIcon>(13);
            builder.AddComponentParameter(14, "Name", "bug");
            builder.AddComponentParameter(15, "Size", "2em");
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void Home()
    {
        // Navigates to /home within the running app. Without forceLoad the page is not reloaded,
        // unlike the forced load Main does for public links.
        NavigationManager.NavigateTo("/home");
    }
}
