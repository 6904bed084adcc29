/*
 * Registers the profile application and its translations with the dependency injection container
 * through one IServiceCollection extension method.
 */
using Microsoft.Extensions.DependencyInjection;

using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Profile.Client
{
    public static class IoC
    {
        public static void AddProfileApp(this IServiceCollection services)
        {
            services.AddApplication<ProfileApp>();
            services.AddTranslations<Model.T>();
        }
    }
}
