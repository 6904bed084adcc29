/*
 * Passes InstallerApp and AppRegistryApp, in that order, to the base AddApplication through one
 * extension method on a service collection.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Installer.Client
{
    public static class IoC
    {
        public static IServiceCollection AddInstaller(this IServiceCollection services)
        {
            Melnevia.Chat.Base.IoC.AddApplication<InstallerApp>(services);
            Melnevia.Chat.Base.IoC.AddApplication<AppRegistryApp>(services);
            // Returning the same collection lets callers chain further setup.
            return services;
        }
    }

}
