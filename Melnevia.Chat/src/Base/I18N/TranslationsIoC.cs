/*
 * Registers, for each resource type T, a resource-backed translator as a singleton ITranslator<T>.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public static class TranslationsIoC
{
    public static IServiceCollection AddTranslations<T>(this IServiceCollection services)
    {
        // This translator reads the .resources named by T's full name in T's assembly.
        services.AddSingleton<ITranslator<T>, TranslatorWithResource<T>>();

        return services;
    }
}
