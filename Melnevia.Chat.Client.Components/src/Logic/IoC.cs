/*
 * Registers the client's shared services and mobile UI on a service collection, and runs the first
 * startup phase. AddMelneviaMobileUI adds the shared services and the client controls. It then
 * adds a PageManager that looks for pages in MainLayout's assembly, with no extra assemblies and
 * an optional custom component type. ConfigureAutostart resolves IAutoStart from the built
 * provider and blocks until FirstInit finishes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;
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
        // Dialogs and the connection service are scoped, while the rest are singletons.
        // ClientConnectionService depends on IDialogService, so it cannot be a singleton.
        services.AddScoped<IDialogService, DialogService>();
        services.AddScoped<ClientConnectionService>();

        Apps.IoC.AddApplications(services);
        TranslationsIoC.AddTranslations<TransC>(services);

        return services;
    }

    public static IServiceCollection AddMelneviaMobileUI<T>(this IServiceCollection services) where T: ComponentBase
    {
        return AddMelneviaMobileUI(services, typeof(T));
    }

    public static IServiceCollection AddMelneviaMobileUI(this IServiceCollection services, Type? componentType = null)
    {
        AddClientSharedComponenets(services);
        Melnevia.Chat.Client.Controls.IoC.AddClientControls(services);

        services.AddSingleton<PageManager>(provider => new PageManager(Assembly.GetAssembly(typeof(MainLayout))!, [], componentType));

        return services;
    }

    public static void ConfigureAutostart(this IServiceProvider provider, string[]? commandLineArgs = null)
    {
        // Environment.GetCommandLineArgs puts the executable at index 0, which matches the index 1
        // action read by AutoStart. Wait blocks the caller and wraps any exception in an
        // AggregateException.
        provider.GetRequiredService<IAutoStart>().FirstInit(commandLineArgs ?? Environment.GetCommandLineArgs()).Wait();
    }
}
