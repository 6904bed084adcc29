/*
 * Registers App as the single shared IApp instance and adds the Translations resources to
 * dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Abstraction;

namespace Diagnostics;

public static class IoC
{
    public static void AddDiagnostics(this IServiceCollection services)
    {
        services.AddSingleton<IApp, App>();
        services.AddTranslations<Translations>();
    }
}
