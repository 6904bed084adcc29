using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.Apps.Share;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Components.Apps;

/// <summary>
/// Registers the settings and share apps, their response controls and the TransC texts; each
/// control is tied to SettingsApp as its owning app.
/// </summary>
public static class IoC 
{
    public static void AddApplications(this IServiceCollection services)
    {
        services.AddApplication<SettingsApp>();
        services.AddControl<GetSettingsResponseControl, SettingsApp>();
        services.AddControl<DiagnosticsResponseControl, SettingsApp>();
        services.AddControl<ImportKeyControl, SettingsApp>();
        services.AddControl<ImportKeyResponseControl, SettingsApp>();
        services.AddControl<MelneviaIdentityResponseControl, SettingsApp>();

        services.AddApplication<ShareApp>();
        services.AddApplication<AppManager.Client.AppManagerApp>();
        services.AddTranslations<TransC>();
    }
}
