/*
 * Registers the control library's translations and a scoped MelneviaJsInterop as the IJSEngine. It
 * also registers a singleton JSEngineProvider that holds one engine for the container. Callers
 * chain it on IServiceCollection at startup.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Controls
{
    public static class IoC
    {
        public static IServiceCollection AddClientControls(this IServiceCollection services)
        {
            services.AddTranslations<Controls.T>();
            services.AddTranslations<Dialogs.ConnectionError>();
            services.AddTranslations<Dialogs.RunActionError>();
            services.AddTranslations<Dialogs.YesNoControl>();

            // Register the Melnevia JS interop as scoped service implementing IJSEngine
            services.AddScoped<IJSEngine, MelneviaJsInterop>();

            // Register the JS engine provider
            services.AddSingleton<IJSEngineProvider, JSEngineProvider>();

            // Returns the same collection so that registrations can be chained.
            return services;
        }
    }
}
