using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base.I18N;

using SDK.Model;

namespace SDK.Client;

public static class IoC
{
    /// <summary>
    /// Only the app and its translations are registered; SdkApp's other constructor dependency,
    /// IApplicationManager, must be registered elsewhere.
    /// </summary>
    public static IServiceCollection AddSDK(this IServiceCollection services)
    {
        // Pure thin client mode - only register the app and translations, no repository/controller services
        Melnevia.Chat.Base.IoC.AddApplication<SdkApp>(services);
        TranslationsIoC.AddTranslations<Translations>(services);

        return services;
    }
}
