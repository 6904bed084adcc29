/*
 * Dependency-injection extensions for the client UI. AddMelneviaMobileUI registers the shared
 * services, the client controls and a PageManager built from MainLayout's assembly with an
 * optional replacement component; the generic overload passes the type of T. ConfigureAutostart
 * resolves IAutoStart and blocks until FirstInit finishes, using the process command line when no
 * arguments are passed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Components.Apps;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using System.Reflection;

namespace Melnevia.Chat.Client.Components.Logic;

public static class IoC
{
        
    public static IServiceCollection AddClientSharedComponenets(this IServiceCollection services)
    {
        services.AddSingleton<ISerializationService, SerializationService>();
        services.AddSingleton<SystemService>();
        services.AddSingleton<UrlHandlerService>();
        services.AddSingleton<IControlService, ControlService>();
        services.AddSingleton<JSPanelControlService>();
        services.AddSingleton<SettingsService>();
        // The dialog service and ClientConnectionService are scoped while the others are
        // singletons. ClientConnectionService depends on IDialogService, so it must not become a
        // singleton that captures a scoped service.
        services.AddScoped<IDialogService, Melnevia.Chat.Client.Controls.DialogService>(); 
        services.AddScoped<ClientConnectionService>();
        services.AddApplications();
        services.AddTranslations<TransC>();
        return services;
    }
    
    
    /// <summary>Initializes a Melnevia application with default setting</summary>
    public static IServiceCollection AddMelneviaMobileUI<T>(this IServiceCollection services)
        where T : ComponentBase
    {
        return AddMelneviaMobileUI(services, typeof(T));
    }

    public static IServiceCollection AddMelneviaMobileUI(this IServiceCollection services, Type? componentType = null)
    {
        AddClientSharedComponenets(services);
        services.AddClientControls();
        services.AddSingleton<PageManager>(provider =>
        {
            // The factory runs on first resolution and passes an empty list of extra page-lookup
            // assemblies.
            return new PageManager(typeof(MainLayout).Assembly, [], componentType);
        });
        
        return services;
    }
    
    public static void ConfigureAutostart(this IServiceProvider provider, string[]? commandLineArgs = null)
    {
        var autostart = provider.GetRequiredService<IAutoStart>();
        // Wait blocks the caller, and a failure surfaces wrapped in AggregateException; a second
        // call fails because FirstInit throws when repeated. GetRequiredService throws if no
        // IAutoStart is registered.
        autostart.FirstInit((commandLineArgs ??= Environment.GetCommandLineArgs())).Wait();
    }
}
