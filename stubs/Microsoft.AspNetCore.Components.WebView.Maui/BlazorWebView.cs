// Stand-in for the BlazorWebView of the Microsoft.AspNetCore.Components.WebView.Maui package,
// which is not served here. A page declares it as a MAUI page does:
//
//     Content = new BlazorWebView
//     {
//         HostPage = "wwwroot/index.html",
//         RootComponents = { new RootComponent { Selector = "#app", ComponentType = typeof(Main) } }
//     };
//
// There is no platform web view to show it in, so the head that stands in for the MAUI platform
// starts it with one call, and opens the returned address in any browser on this machine:
//
//     Uri url = await blazorWebView.StartAsync(app.Services, port);   // port 0: a free one
//
// StartAsync renders through a WebViewManager (SocketWebViewManager.cs) over the given service
// provider, serves on http://127.0.0.1:PORT/ only, adds the root components and navigates to "/".
// Files: the host page's folder under the app's base directory (AppContext.BaseDirectory), over
// which the WebViewManager itself lays the app's static web assets manifest,
// <entry assembly>.staticwebassets.runtime.json beside it: the app's own wwwroot, its scoped CSS
// bundle and _content/<library>/... of each Razor class library. A build with
// Microsoft.NET.Sdk.Razor, as a MAUI app's is, writes that manifest; plain Microsoft.NET.Sdk doesn't.
using Microsoft.Extensions.FileProviders;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : View
{
    /// <summary>Path of the host page, relative to the app's content (e.g. "wwwroot/index.html").</summary>
    public string? HostPage { get; set; }

    public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

    private SocketWebViewManager? _manager;

    public async Task<Uri> StartAsync(IServiceProvider services, int port = 0)
    {
        var hostPage = HostPage ?? throw new InvalidOperationException("HostPage is not set");
        var contentRoot = Path.GetDirectoryName(hostPage) ?? "";
        var folder = Path.Combine(AppContext.BaseDirectory, contentRoot);
        IFileProvider files = Directory.Exists(folder) ? new PhysicalFileProvider(folder) : new NullFileProvider();

        var manager = _manager = new SocketWebViewManager(services, SocketWebViewManager.Address(port), files, Path.GetRelativePath(contentRoot, hostPage));
        foreach (var root in RootComponents)
        {
            var parameters = ParameterView.FromDictionary(root.Parameters ?? new Dictionary<string, object?>());
            await manager.Dispatcher.InvokeAsync(() => manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, parameters));
        }
        manager.Navigate("/");
        return manager.StartUri!;
    }

    /// <summary>Runs workItem with the page's scoped services; false while no page is attached.</summary>
    public Task<bool> TryDispatchAsync(Action<IServiceProvider> workItem) =>
        _manager?.TryDispatchAsync(workItem) ?? Task.FromResult(false);
}

public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }

    public IDictionary<string, object?>? Parameters { get; set; }
}
