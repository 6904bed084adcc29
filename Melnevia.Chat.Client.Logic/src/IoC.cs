using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Logic.LocalStore;
using Melnevia.Chat.Client.Logic.RemoteStore;
using Melnevia.Chat.Client.Logic.Services;
using Melnevia.Chat.Common;
using Melnevia.Chat.Crypt;
using Melnevia.Chat.Id;
using Melnevia.Chat.Logic.Common;

namespace Melnevia.Chat.Client.Logic;

public static class IoC
{
    private static IServiceCollection AddApplicationManagerLogic(this IServiceCollection services)
    {
        // The manager is a singleton, so its app map is shared across scopes. The runner, client
        // and context provider are scoped, so each scope gets its own.
        services.AddSingleton<IApplicationManager, ApplicationManager>();
        services.AddSingleton<IApplicationInstaller, ApplicationInstaller>();
        services.AddSingleton<IWindowAppManager, WindowAppManager>();
        services.AddScoped<ILocalClientStorageProvider, LocalStore.LocalClientStorageProvider>();
        services.AddScoped<IApplicationRunner, ApplicationRunner>();
        services.AddScoped<ITaskScheduler, TaskScheduler>();

        return services;
    }

    private static IServiceCollection AddClientState(this IServiceCollection services)
    {
        services.AddScoped<IClient, MelneviaClient>();
        services.AddScoped<ICultureManager, CultureManager>();
        return services;
    }
    
    /// <summary>
    /// Use on mobile and desktop, where one session serves the whole process.
    /// AddMelneviaClientLogic does not register ISessionService, so the host must call this or the
    /// web variant.
    /// </summary>
    public static IServiceCollection AddClientStateForMobileAndDesktop(this IServiceCollection services)
    {
        services.AddSingleton<ISessionService, SessionService>();

        return services;
    }

    /// <summary>
    /// Use on web, where each DI scope gets its own session.
    /// </summary>
    public static IServiceCollection AddClientStateForWeb(this IServiceCollection services)
    {
        services.AddScoped<ISessionService, SessionService>();
        return services;
    }

    public static IServiceCollection AddMelneviaClientLogic(this IServiceCollection services)
    {
        services.AddSingleton<ITypeResolver, TypeResolver>();
        services.AddSingleton<IPlatformServices, PlatformServices>();
        services.AddScoped<ICrypt, PgpCryptService>();
        services.AddScoped<IContextProvider, FatContextProvider>();
        // Transient, so every resolve creates a new storage provider.
        services.AddTransient<IServerStorageProvider, MqStorageProvider>();
     
        AddClientState(services);
        AddApplicationManagerLogic(services);
        services.AddSingleton<IJavaScriptModuleService, JavaScriptModuleService>();

        // These static initialisers run while services are being registered, before any provider
        // is built.
        TypeResolver.Init();
        IdFactory.Init();
        return services;
    }

    public static IServiceCollection AddCryptoGraphy(this IServiceCollection services)
    {
        // AddMelneviaClientLogic already registers ICrypt. Calling both adds a second
        // registration, and the last one added is what a single resolve returns: on mobile and
        // desktop one session serves the whole process, so the apps and every page share its keys.
        services.AddSingleton<ICrypt, PgpCryptService>();
        return services;
    }
}
