/*
 * Registers apps and their payload controls in a dependency injection container. Each call adds a
 * singleton, so calling AddApplication for several types registers several IApp implementations
 * side by side.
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

    /// <summary>
    /// Same as AddControl, but for controls and apps that run in a fat client context.
    /// </summary>
    public static IServiceCollection AddFatControl<T, TApp>(this IServiceCollection services)
        where T : IMelneviaPayloadControl, IBasePayloadControl,
        IControlWithContext<IFatClientContext>, new()
        where TApp : IApp<IFatClientContext>
    {
        // The control is created here only to read its payload type; the container keeps the
        // definition, not this instance.
        var factory = new T();
        services.AddSingleton<IControlDefinition>(new ControlDefinition<T, TApp>(factory.PayloadType));
        return services;
    }

    public static IServiceCollection AddControl<T, TApp>(this IServiceCollection services)
        where T : IMelneviaPayloadControl, IBasePayloadControl,
        IControlWithContext<IThinClientContext>, new()
        where TApp : IApp<IThinClientContext>
    {
        var factory = new T();
        services.AddSingleton<IControlDefinition>(new ControlDefinition<T, TApp>(factory.PayloadType));
        return services;
    }
}
