// Part of the stand-in for Microsoft.AspNetCore.Components.WebView.Maui (see BlazorWebView.cs): the
// registrations a MAUI app makes for its BlazorWebView. They live where the package has them, so
// that a MauiProgram needs no using for them.
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>The services that components rendered in a <see cref="BlazorWebView"/> need.</summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        return services.AddBlazorWebView();
    }

    /// <summary>Nothing to turn on: the browser that shows the page has its own developer tools.</summary>
    public static IServiceCollection AddBlazorWebViewDeveloperTools(this IServiceCollection services)
    {
        return services;
    }
}
