using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.Apps.Share;
using Melnevia.Chat.Client.Logic.Apps;

namespace Melnevia.Chat.Client.Components.Apps
{
    /// <summary>
    /// Extension that registers the client's built-in applications, the controls tied to them and
    /// their translation sets in the dependency injection container. The settings app is registered
    /// with five controls, each added with SettingsApp as its owning type argument. The share app
    /// and the app manager app follow without controls. The last step adds the TransC and
    /// Base.Translations translation sets.
    /// </summary>
    public static class IoC
    {
        public static void AddApplications(this IServiceCollection services)
        {
            // Register settings app.
            Melnevia.Chat.Base.IoC.AddApplication<SettingsApp>(services);
            Melnevia.Chat.Base.IoC.AddControl<GetSettingsResponseControl, SettingsApp>(services);
            Melnevia.Chat.Base.IoC.AddControl<DiagnosticsResponseControl, SettingsApp>(services);
            Melnevia.Chat.Base.IoC.AddControl<ImportKeyControl, SettingsApp>(services);
            Melnevia.Chat.Base.IoC.AddControl<ImportKeyResponseControl, SettingsApp>(services);
            Melnevia.Chat.Base.IoC.AddControl<MelneviaIdentityResponseControl, SettingsApp>(services);

            // Register share app.
            Melnevia.Chat.Base.IoC.AddApplication<ShareApp>(services);
            
            // Register app manager application.
            Melnevia.Chat.Base.IoC.AddApplication<AppManager.Client.AppManagerApp>(services);

            // Translations.
            services.AddTranslations<TransC>();
            services.AddTranslations<Base.Translations>();
            

        }    
    }
}
