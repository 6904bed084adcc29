/*
 * Registers the installer server app. With a configuration, the options bind to the
 * "InstallerServer" section. Without one, defaults apply and RootMelneviaId stays empty, so no
 * root user exists.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base.Server;

namespace Installer.Server
{
    public static class IoC
    {
        public static IServiceCollection AddInstallerServer(
            this IServiceCollection services,
            IConfiguration? configuration = null)
        {
            if (configuration is not null)
                services.Configure<InstallerServerOptions>(configuration.GetSection(InstallerServerOptions.Section));
            else
                services.AddOptions<InstallerServerOptions>();

            services.AddServerApp<InstallerServerApp>();
            
            return services;
        }
    }
}
