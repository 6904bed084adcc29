/*
 * Registers the client-side services in the DI container. AddMelneviaClientLogic is the entry
 * point and adds the type resolver, crypto, context provider, server storage, client state and app
 * manager. It also runs TypeResolver.Init and IdFactory.Init as static setup during registration.
 * ISessionService is not registered there and must come from one of the two platform methods, or
 * resolving the client fails.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Logic.LocalStore;
using Melnevia.Chat.Client.Logic.RemoteStore;
using Melnevia.Chat.Client.Logic.Services;
using Melnevia.Chat.Common;
using Melnevia.Chat.Crypt;
using Melnevia.Chat.Id;
using Melnevia.Chat.Logic.Common;
using IApplicationInstaller = Melnevia.Chat.Abstraction.IApplicationInstaller;

namespace Melnevia.Chat.Client.Logic;

public static class IoC
{
    private static IServiceCollection AddApplicationManagerLogic(this IServiceCollection services)
    {
        // The manager is a singleton, so one app registry is shared across scopes, while each
        // scope gets its own runner.
        services.AddSingleton<IApplicationManager, ApplicationManager>();
        services.AddSingleton<IApplicationInstaller, ApplicationInstaller>();
        services.AddSingleton<IWindowAppManager, WindowAppManager>();
        services.AddScoped<ILocalClientStorageProvider, LocalClientStorageProvider>();
        services.AddScoped<IApplicationRunner, ApplicationRunner>();
        return services; 
    } 
    
    private static IServiceCollection AddClientState(this IServiceCollection services)
    {
        services.AddScoped<IClient, MelneviaClient>();
        services.AddScoped<Melnevia.Chat.Base.I18N.ICultureManager, Melnevia.Chat.Base.I18N.CultureManager>();
        return services;
    }

    public static IServiceCollection AddClientStateForMobileAndDesktop(this IServiceCollection services)
    {
        // Singleton gives one session for the whole process.
        services.AddSingleton<ISessionService, SessionService>();
        return services;
    }
    
    public static IServiceCollection AddClientStateForWeb(this IServiceCollection services)
    {
        // Scoped gives each DI scope its own session state.
        services.AddScoped<ISessionService, SessionService>();
        return services;
    }

    public static IServiceCollection AddMelneviaClientLogic(this IServiceCollection services)
    {
        services.AddSingleton<ITypeResolver, TypeResolver>();
        services.AddScoped<ICrypt, PgpCryptService>();
        services.AddScoped<IContextProvider, FatContextProvider>();
        // Transient, so every resolution creates a new storage provider.
        services.AddTransient<IServerStorageProvider,MqStorageProvider>();
        AddClientState(services);
        AddApplicationManagerLogic(services);
        services.AddSingleton<IJavaScriptModuleService, JavaScriptModuleService>();

        // Runs at registration time, once per call to this method, not when services are resolved.
        TypeResolver.Init();
        IdFactory.Init();
        return services;
    }
}
