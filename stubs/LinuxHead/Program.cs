// Stand-in for the MAUI platform heads (Platforms/Android, iOS, MacCatalyst, Windows), which are not
// here: it starts the client on this machine as a platform does. Its settings (appsettings.json
// beside it, each overridable by an environment variable such as MELNEVIA_Broker__Port=1884): the
// broker (the server stand-in's), GitHub's API (the GitHub releases stand-in's), the port the page
// is served on (0: a free one) and the file of the phone-book stand-in. preInit points MainHelpers
// at that broker and the installer at that API before MauiProgram.CreateMauiApp registers anything;
// then the app creates its window, whose page holds the BlazorWebView, and the BlazorWebView
// stand-in serves it for a browser. The command-line arguments are the app's own, as
// on a desktop: MauiProgram hands them to ConfigureAutostart (e.g. "workflow flow.json"), and a
// melnevia:// link among them goes to the app's UrlHandlerService once a page is open. Without a
// locale on this machine the app runs in its default culture (en-US), as a device has a user culture.
using Installer.Client;
using Melnevia.Chat.Client;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Shared;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Melnevia.Chat.Base.I18N;
using System.Globalization;

var settings = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: true)
    .AddEnvironmentVariables("MELNEVIA_")
    .Build();

var app = MauiProgram.CreateMauiApp(preInit: () =>
{
    MainHelpers.Url = settings["Broker:Url"] ?? MainHelpers.Url;
    MainHelpers.Port = settings.GetValue("Broker:Port", MainHelpers.Port);
    MainHelpers.UseWebSocket = settings.GetValue("Broker:UseWebSocket", MainHelpers.UseWebSocket);
    InstallerApp.GithubApiUrl = settings["GitHub:ApiUrl"] ?? InstallerApp.GithubApiUrl;
    if (settings["Contacts:File"] is { } contacts)
        ContactsProvider.File = Path.Combine(AppContext.BaseDirectory, contacts);
    // A device always has a user culture; a machine without a locale (the invariant culture) gets
    // the app's default one, as CultureManager sets it up.
    if (CultureInfo.CurrentCulture.Name == CultureInfo.InvariantCulture.Name)
        new CultureManager().SetupCulture();
    return Task.CompletedTask;
});

var application = app.Services.GetRequiredService<IApplication>();
var window = (Window)application.CreateWindow(new ActivationState(new MauiContext(app.Services)));
var webView = (BlazorWebView)((ContentPage)window.Page!).Content;
var url = await webView.StartAsync(app.Services, settings.GetValue("WebView:Port", 0));
Console.WriteLine($"Melnevia is running: open {url} in a browser (Ctrl+C stops it).");

// As a platform hands the app a link it was opened with: once a page is there to listen for it.
foreach (var link in args.Where(a => a.StartsWith("melnevia://")))
    while (!await webView.TryDispatchAsync(_ => MauiProgram.UrlHandlerService!.HandleUrl(new Uri(link))))
        await Task.Delay(500);

var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stopped.TrySetResult();
};
await stopped.Task;
