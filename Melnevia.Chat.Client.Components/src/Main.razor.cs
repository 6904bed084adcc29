/*
 * Builds the application's root router and wires app-wide startup. Routes are resolved from
 * PageManager.AppAssembly plus the extra assemblies gathered in _lazyPages during
 * OnInitializedAsync. Matched routes render through RouteView with MainLayout as the default
 * layout. Unmatched URLs render a PublicMode panel showing 404 inside MainLayout and RootPanel.
 * Initialization also subscribes to public-link events from UrlHandlerService and turns each id
 * into a full page load of the /url route, and after the first render AutoStart.SecondInit runs
 * before the component asks to render again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using System.Reflection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components;

public partial class Main : ComponentBase
{
    /// <summary>
    /// Sequence numbers passed to the builder identify each frame's position for the renderer's
    /// diff, so each must stay fixed for its position and unique within this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.Router>(0);
        __builder.AddComponentParameter(1, "AppAssembly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Reflection.Assembly>(PageManager.AppAssembly));
        // _lazyPages is the same list instance that OnInitializedAsync fills, and the router reads
        // it when it renders, so assemblies added there are searched for routes.
        __builder.AddComponentParameter(2, "AdditionalAssemblies", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::System.Reflection.Assembly>>(
            _lazyPages));

        __builder.AddAttribute(3, "Found", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)(routeData => __builder2 =>
        {
            // When PageManager supplies a custom component type, it is rendered through
            // DynamicComponent ahead of the routed page and alongside it, not instead of it.
            if (PageManager.CustomComponent != null)
            {
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.DynamicComponent>(4);
                __builder2.AddComponentParameter(5, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(PageManager.CustomComponent));
                __builder2.CloseComponent();
            }

            __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.RouteView>(6);
            __builder2.AddComponentParameter(7, "RouteData", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.RouteData>(routeData));
            __builder2.AddComponentParameter(8, "DefaultLayout", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::Melnevia.Chat.Client.Components.MainLayout)));
            __builder2.CloseComponent();
        }));
        // Unmatched URLs get the same MainLayout as routed pages, with the 404 text passed into
        // PublicMode's Details slot.
        __builder.AddAttribute(9, "NotFound", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.LayoutView>(10);
            __builder2.AddComponentParameter(11, "Layout", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::Melnevia.Chat.Client.Components.MainLayout)));
            __builder2.AddAttribute(12, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<global::Melnevia.Chat.Client.Controls.RootPanel>(13);
                __builder3.AddAttribute(14, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<global::Melnevia.Chat.Client.Components.PublicMode>(15);
                    __builder4.AddAttribute(16, "Details", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder5 =>
                    {
                        __builder5.AddMarkupContent(17, "\r\n                        404\r\n                    ");
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    [Inject] private IInstanceInfo InstanceInfo { get; set; } = default!;
    [Inject] private ISessionService SessionService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private UrlHandlerService UrlHandlerService { get; set; } = null!;
    [Inject] private IAutoStart AutoStart { get; set; } = null!;
    [Inject] private PageManager PageManager { get; set; } = null!;


    /// <summary>
    /// Extra assemblies for the router to scan; the list starts empty and is filled once during
    /// initialization.
    /// </summary>
    private readonly List<Assembly> _lazyPages = [];


    protected override async Task OnInitializedAsync()
    {
        // If PagesLookupAssemblies throws, the exception is swallowed and the router still renders
        // with AppAssembly, so pages held only in the other assemblies would then fall through to
        // the not-found view.
        try
        {
            this._lazyPages.AddRange(this.PageManager.PagesLookupAssemblies());
        }
        catch
        {
            //ignored
        }

        // Each received id becomes a URL such as /url?i=abc for the id abc. forceLoad makes the
        // browser request that URL from the server instead of routing it inside the running app.
        // Any navigation exception is discarded.
        this.UrlHandlerService.PublicLinkIdReceived += s =>
        {
            try
            {
                var url = "/url?i=" + s;
                this.NavigationManager.NavigateTo(url, forceLoad: true);
            }
            catch (Exception e)
            {
            }
        };
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // SecondInit runs only after the first render and is awaited before StateHasChanged, so
        // the re-render sees whatever state it set up; StateHasChanged goes through InvokeAsync to
        // run on the renderer's dispatcher.
        if (firstRender)
        {
            await this.AutoStart.SecondInit();
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Performs the same navigation as the PublicLinkIdReceived handler: it builds /url?i= plus the
    /// id, forces a full page load and discards any exception.
    /// </summary>
    private void OpenPublicLink(string s)
    {
        try
        {
            var url = "/url?i=" + s;
            this.NavigationManager.NavigateTo(url, forceLoad: true);
        }
        catch (Exception e)
        {
        }
    }
}
