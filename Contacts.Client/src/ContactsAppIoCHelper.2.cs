/*
 * Registers the contacts app with dependency injection: the chosen provider as transient, so each
 * resolution gets a new instance, plus the app and its translations.
 */
using Contacts.Client.Common;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Contacts.Client
{
	public static class ContactsAppIoCHelper
	{
		public static IServiceCollection AddContactsApp<TContactsProvider>(this IServiceCollection services) where TContactsProvider : class, IContactsProvider
		{
			services.AddTransient<IContactsProvider, TContactsProvider>();
			services.AddApplication<ContactsApp>();
			services.AddTranslations<T>();

			return services;
		}

	}
}
