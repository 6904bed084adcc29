/*
 * Dependency-injection helpers. AddApplication registers an app as a singleton IApp, so several
 * apps can be registered side by side. The two control helpers create a throwaway control to read
 * its PayloadType and register a ControlDefinition tying the control to its app type. They differ
 * only in requiring fat-client or thin-client contexts.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public static class IoC
{
    public static IServiceCollection AddApplication<T>(this IServiceCollection services) where T : class, IApp
    {
        services.AddSingleton<IApp, T>();
        return services;
    }
    public static IServiceCollection AddFatControl<T, TApp>(this IServiceCollection services)
        where T : IMelneviaPayloadControl, IBasePayloadControl, IControlWithContext<IFatClientContext>, new()
        where TApp : IApp<IFatClientContext>
    {
        // The instance is used only for PayloadType and is not registered.
        var baseControl = new T();
        services.AddSingleton<IControlDefinition>(new ControlDefinition<T, TApp>(baseControl.PayloadType));
        return services;
    }

    public static IServiceCollection AddControl<T, TApp>(this IServiceCollection services) 
        where T : IMelneviaPayloadControl, IBasePayloadControl, IControlWithContext<IThinClientContext>, new() 
        where TApp : IApp<IThinClientContext>
    {
        // The instance is used only for PayloadType and is not registered.
        var baseControl = new T();
        services.AddSingleton<IControlDefinition>(new ControlDefinition<T, TApp>(baseControl.PayloadType));
        return services;
    }
}
