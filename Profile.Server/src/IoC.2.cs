/*
 * Registers ProfileApp as the singleton IApp implementation in the service collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;

namespace Profile.Server;

public static class IoC
{
    public static void AddServerProfileApp(this IServiceCollection services)
    {
        services.AddSingleton<IApp, ProfileApp>();
    }
}
