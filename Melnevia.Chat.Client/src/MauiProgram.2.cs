using System.Security;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Applications;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Logging;
using Melnevia.Chat.Transport;

namespace Melnevia.Chat.Client;

public static class MauiProgram
{
    private static bool traceLoglevel = true;
    private static bool useWebScoket = true;
    private static int Port = 443;

    private static string Url = "mqtt.test.example";

    public static string Device()
    {
        var device = "x-";
#if WINDOWS
        device = "w-";
#endif
        return device;
    }
    
    
    private static IDialogService? DialogService { get; set; }

    public static MauiApp CreateMauiApp(Func<Task>? preInit = null, Func<IServiceProvider, Task>? postBuild = null)
    {
        preInit?.Invoke().Wait();

        MauiExceptions.UnhandledException += MauiExceptionsOnUnhandledException;

        var builder = Microsoft.Maui.Hosting.MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddLogging(ConfigureLogger);
        builder.Services.AddLocalization();

        builder.Services.AddMelneviaMobileClient();
        builder.Services.AddFatClientApps<ContactsProvider>();
        builder.Services.AddMqClient();
        builder.Services.ConfigureDefaultMqClient(Device(), Url, Port, useWebScoket);
        if (traceLoglevel) builder.Logging.AddDebug();
        builder.Services.AddBlazorWebViewDeveloperTools();
        var app = builder.Build();
        app.Services.ConfigureMqttLogger();
        var logger = app.Services.GetRequiredService<ILogger<App>>();
        logger.LogInformation("Starting: {version}({debugtrace})", "1.0.3476", TraceAndDebug());
        var args = Environment.GetCommandLineArgs();
        if (PendingWorkflowFile != null)
            args = [..args, "workflow", PendingWorkflowFile];

        app.Services.ConfigureAutostart(TraceAndDebug(), args);

        UrlHandlerService = app.Services.GetRequiredService<UrlHandlerService>();
        DialogService = app.Services.GetRequiredService<IDialogService>();

        if (postBuild != null) postBuild(app.Services).Wait();
        return app;
    }

    private static void MauiExceptionsOnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
        Console.WriteLine($"high level Exception: {e?.ExceptionObject}");
        DialogService?.Error(
            e.ExceptionObject is Exception ex
                ? ex
                : new Exception(e?.ExceptionObject?.ToString()));
    }


    private static void ConfigureLogger(ILoggingBuilder builder)
    {
        builder.AddMqLogger();

        if (traceLoglevel)
        {
            builder.SetMinimumLevel(LogLevel.Debug);
            builder.AddFilter("Microsoft.AspNetCore.Components.RenderTree.Renderer", LogLevel.Error);
            builder.AddFilter("Microsoft.AspNetCore.Components.WebAssembly.Rendering.WebAssemblyRenderer",
                LogLevel.Error);
            builder.AddFilter("Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebViewHandler", LogLevel.Error);
        }
        else
            builder.SetMinimumLevel(LogLevel.Information);
    }

    private static bool TraceAndDebug()
    {
        var debug = false;
        #if DEBUG
        debug = true;
        #endif
        return debug;
    }

    public static string? PendingWorkflowFile { get; set; }
    public static UrlHandlerService? UrlHandlerService { get; set; }

    private static void HandleAppLink(string url)
    {
        if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri))
            Microsoft.Maui.Controls.Application.Current?.SendOnAppLinkRequestReceived(uri);
    }
}
