using Diagnostics;
using Health.Model;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client.Logic
{
    #region Local

    /// <summary>
    /// To easy install family.
    /// </summary>
    public static partial class IoC
    {
        /// <summary>
        /// Register support for local services.
        /// </summary>
        /// <param name="services">Should not be null.</param>
        /// <returns>The same services.</returns>
        public static IServiceCollection AddLocalDeciveProviders(this IServiceCollection services)
        {
            // Storage.
            services.AddSingleton<IDeviceStorage, MauiFileSystem>();

            // Diagnostics.
            services.AddSingleton<IWindowHandler, WindowHandler>();
            services.AddDiagnostics();

            // Device info.
            services.AddSingleton<IInstanceInfo, MauiDeviceInfo>();

            // Health information provider
            services.AddSingleton<IHealthInformationProvider, HealthInformationProvider>();

            // Every registration is a singleton, so each interface resolves to one shared instance
            // for the container's lifetime. Returning the same collection allows chaining.
            return services;
        }
    }

    #endregion Local
}
