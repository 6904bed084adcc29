/*
 * Registers the profile application and its translations with the service collection through one
 * extension method.
 */
using Microsoft.Extensions.DependencyInjection;
using Profile.Model;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Profile.Client;

public static class IoC
{
	public static void AddProfileApp(this IServiceCollection services)
	{
		Melnevia.Chat.Base.IoC.AddApplication<ProfileApp>(services);
		TranslationsIoC.AddTranslations<T>(services);
	}
}
