/*
 * Registers PGPApp as an application on the service collection and returns that collection for
 * chaining.
 */
using Microsoft.Extensions.DependencyInjection;

using PGP.Client;

using Melnevia.Chat.Base;

public static class IoC
{
    public static IServiceCollection AddPGP(this IServiceCollection services)
    {
        _ = services.AddApplication<PGPApp>();
        return services;
    }
}
