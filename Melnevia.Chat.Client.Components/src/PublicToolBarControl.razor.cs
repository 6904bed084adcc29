/*
 * Renders a centered toolbar row with a home button and, only in debug instances, an extra link to
 * /tester; both show OIcon glyphs at 2em.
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

public partial class PublicToolBarControl : ComponentBase
{
    [Inject] private IInstanceInfo InstanceInfo { get; set; } = null!;
    [Inject] private IAutoStart MelneviaClientAutoStart { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; }

    
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "d-flex mt-1 align-content-center justify-content-center");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "col-12 col-lg-4 d-flex justify-content-evenly");
        __builder.OpenElement(4, "button");
        __builder.AddAttribute(5, "class", "btn btn-sm btn-outline-primary");
        // The click callback is created against this component, so the component re-renders after
        // Home runs, as it does for any event handler.
        __builder.AddAttribute(6, "onclick",
            Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                this, new global::System.Action(this.Home)));
        __builder.OpenComponent<global::Melnevia.Chat.Client.Controls.OIcon>(7);
        __builder.AddComponentParameter(8, "Name", "home");
        __builder.AddComponentParameter(9, "Size", "2em");
        __builder.CloseComponent();
        __builder.CloseElement();
        // IsDebug is read on every render. The link's frames carry their own sequence numbers, so
        // the diff adds or removes just this link when the flag changes.
        if (this.InstanceInfo.IsDebug)
        {
            __builder.OpenElement(10, "a");
            __builder.AddAttribute(11, "href", "/tester");
            __builder.AddAttribute(12, "class", "btn btn-sm btn-outline-primary");
            __builder.OpenComponent<global::Melnevia.Chat.Client.Controls.OIcon>(13);
            __builder.AddComponentParameter(14, "Name", "bug");
            __builder.AddComponentParameter(15, "Size", "2em");
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Navigates within the running app without forceLoad, unlike the public-link handling in Main,
    /// which forces a full page load.
    /// </summary>
    private void Home()
    {
        this.NavigationManager.NavigateTo("/home");
    }
}
