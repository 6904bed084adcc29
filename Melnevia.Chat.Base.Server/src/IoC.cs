/*
 * Service-collection extensions that return the same collection for chaining; AddServerApp
 * registers the app type as a singleton under IMelneviaServerApp, and each call adds another
 * registration.
 */
#region

using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;

#endregion

namespace Melnevia.Chat.Base.Server;

public static class IoC
{
    public static IServiceCollection AddServerApp<T>(this IServiceCollection services) where T : class, IMelneviaServerApp
    {
        services.AddSingleton<IMelneviaServerApp, T>();
        return services;
    }

    public static IServiceCollection AddRepository<T>(this IServiceCollection services) where T : IEntity
    {
        return services;
    }
}
