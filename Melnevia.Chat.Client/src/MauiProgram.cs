/*
 * Builds the MAUI app. It runs an optional pre-init callback, hooks unhandled exceptions, and
 * registers fonts, the Blazor WebView, logging, localization, device providers, client apps and an
 * MQ client before building the service provider. After the build it configures the MQTT logger,
 * logs a start message, passes the command-line arguments (plus any pending workflow file) to
 * autostart, stores the URL handler and dialog service in static properties, and runs an optional
 * post-build callback. Both callbacks are waited on synchronously.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Applications;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Shared;
using Melnevia.Chat.Logging;
using Melnevia.Chat.Transport;

namespace Melnevia.Chat.Client;


public static class MauiProgram
{
    /// <summary>
    /// Null until CreateMauiApp resolves it, so exceptions raised before then are only written to
    /// the console.
    /// </summary>
    private static IDialogService? DialogService { get; set; }

    public static UrlHandlerService? UrlHandlerService { get; set; }

    /// <summary>
    /// If set before CreateMauiApp runs, it is appended to the autostart arguments as "workflow"
    /// followed by this value.
    /// </summary>
    public static string? PendingWorkflowFile { get; set; }

    public static MauiApp CreateMauiApp(Func<Task>? preInit = null, Func<IServiceProvider, Task>? postBuild = null)
    {
        // ----------------------- INJECT -----------------------
        if (preInit != null)
        {
            // Blocks until the callback finishes, so it completes before the exception hook and
            // any service registration.
            preInit().Wait();
        }
        MauiExceptions.UnhandledException += MauiExceptionsOnUnhandledException;
        var builder = MauiApp.CreateBuilder(useDefaults: true);
        builder.UseMauiApp<App>().ConfigureFonts(fonts =>
        {
            fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
        });
        builder.Services.MelneviaInitilize();
        // ✅ This is the magic: adds BlazorWebView support to MAUI
        builder.Services.AddMauiBlazorWebView();
        builder.Services.EnableLogging();
        builder.Services.AddLocalization();

        builder.Services.AddLocalDeciveProviders();
        builder.Services.AddMelneviaMobileClient();

        builder.Services.AddFatClientApps<ContactsProvider>();

        builder.Services.AddMqClient();
        // The MQ client gets the device prefix from Device() and its address, port and WebSocket
        // choice from MainHelpers.
        builder.Services.ConfigureDefaultMqClient(Device(), MainHelpers.Url, MainHelpers.Port, MainHelpers.UseWebSocket);
        if (MainHelpers.TraceAndDebug())
        {
            // The debug logging provider is added only when tracing is enabled.
            builder.Logging.AddDebug();
        }
        
        var app = builder.Build();
        app.Services.ConfigureMqttLogger();
        var logger = app.Services.GetRequiredService<ILogger<App>>();
        logger.LogInformation("Starting: {Version}({WithDebug})", "1.0.3569", MainHelpers.TraceAndDebug());

        // for app autostart handling
        var args = System.Environment.GetCommandLineArgs();
        if (PendingWorkflowFile is not null)
        {
            // Example: arguments [app.exe] with a pending file x.flow become [app.exe, workflow,
            // x.flow].
            args = [.. args, "workflow", PendingWorkflowFile];
        }
        app.Services.ConfigureAutostart(args);
        
        UrlHandlerService = app.Services.GetRequiredService<UrlHandlerService>();
        DialogService = app.Services.GetRequiredService<IDialogService>();
        app.Services.ConfigureAppsOnDesktop();
        if (postBuild != null)
        {
            // Runs last, after the static services have been resolved and desktop apps have been
            // configured.
            postBuild(app.Services).Wait();
        }
        
        return app;
    }

    private static void MauiExceptionsOnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
        Console.WriteLine($"high level Exception: {e?.ExceptionObject}");
        // An object that is not an Exception is wrapped in a new Exception carrying its text, so
        // the dialog receives an Exception.
        DialogService?.Error(e?.ExceptionObject as System.Exception ?? new System.Exception(e?.ExceptionObject?.ToString()));
    }

    // ----------------------- SERVICE TO CLIENT -----------------------
    public static string Device()
    {
        return "w-";
    }
}
