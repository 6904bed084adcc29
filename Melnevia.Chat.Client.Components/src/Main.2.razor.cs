/*
 * Root interactive component. It builds the router over PageManager's app assembly plus extra page
 * assemblies, and falls back to a 404 panel for unmatched routes. It also finishes client start-up
 * after the first render. OnInitializedAsync fills the assembly list the router receives and turns
 * public-link ids into full-page navigations. OnAfterRenderAsync then runs AutoStart's second init
 * and the client's init, in that order, and re-renders so the page reflects the resulting session.
 */
using System.Diagnostics;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI.Logic;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client.Components;

public class Main : ComponentBase
{
    /// <summary>
    /// Passed to the Router as AdditionalAssemblies by reference. It stays empty until
    /// OnInitializedAsync adds PageManager's lookup assemblies, and stays empty if that call
    /// throws.
    /// </summary>
    private readonly List<Assembly> _lazyPages = [];
    [Inject] private IInstanceInfo InstanceInfo { get; set; } = null!;
    [Inject] private ISessionService SessionService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private UrlHandlerService UrlHandlerService { get; set; } = null!;
    [Inject] private IAutoStart AutoStart { get; set; } = null!;
    [Inject] private PageManager PageManager { get; set; } = null!;
    [Inject] private IClient Client { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, "AppAssembly", PageManager.AppAssembly);
        builder.AddComponentParameter(2, "AdditionalAssemblies", (IEnumerable<Assembly>)_lazyPages);
        builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)(routeData => found =>
        {
            // When PageManager supplies a custom component type, it renders ahead of the routed
            // page rather than in place of it, so both appear.
            if (PageManager.CustomComponent != null)
            {
                found.OpenComponent<DynamicComponent>(4);
                found.AddComponentParameter(5, "Type", PageManager.CustomComponent);
                found.CloseComponent();
            }

            found.OpenComponent<RouteView>(6);
            found.AddComponentParameter(7, "RouteData", routeData);
            found.AddComponentParameter(8, "DefaultLayout", typeof(MainLayout));
            found.CloseComponent();
        }));
        // Unmatched routes render MainLayout around a RootPanel whose PublicMode shows 404 as its
        // details.
        builder.AddAttribute(9, "NotFound", (RenderFragment)(notFound =>
        {
            notFound.OpenComponent<LayoutView>(10);
            notFound.AddComponentParameter(11, "Layout", typeof(MainLayout));
            notFound.AddAttribute(12, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<RootPanel>(13);
                layout.AddAttribute(14, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenComponent<PublicMode>(15);
                    panel.AddAttribute(16, "Details", (RenderFragment)(details =>
                        details.AddMarkupContent(17, "\r\n                        404\r\n                    ")));
                    panel.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            notFound.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _lazyPages.AddRange(PageManager.PagesLookupAssemblies());
        }
        catch
        {
            Debug.WriteLine("Failed to load lazy pages");
        }

        // Each raised id becomes a forced full-page load of the url route; an id of abc navigates
        // to /url?i=abc. Exceptions from navigation are only written to debug output.
        UrlHandlerService.PublicLinkIdReceived += (s) =>
        {
            try
            {
                Debug.WriteLine(@"PublicLinkIdReceived: " + s + @" trying to navigate to url");
                var refLink = $"/url?i={s}";
                NavigationManager.NavigateTo(refLink, true);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        };
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Start-up runs once; later renders return immediately.
        if (!firstRender) return;

        await AutoStart.SecondInit();
        // SecondInit signs a stored session in through the app's first scope; this page's own
        // client tells the page (the menu's signed-in state) from the same session.
        await Client.Init();
        // InvokeAsync runs the re-render on the component's dispatcher, so the menu picks up the
        // state set by the two init calls.
        await InvokeAsync(StateHasChanged);
    }
}
