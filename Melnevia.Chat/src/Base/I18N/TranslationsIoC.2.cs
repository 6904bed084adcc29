/*
 * Registers, for each T, a singleton ITranslator<T> that reads resources named after T.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public static class TranslationsIoC
{
    public static IServiceCollection AddTranslations<T>(this IServiceCollection services)
    {
        services.AddSingleton<ITranslator<T>, TranslatorWithResource<T>>();
        return services;
    }
}
