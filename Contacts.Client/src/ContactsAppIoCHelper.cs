/*
 * Registers the contacts app with dependency injection: the caller's IContactsProvider type as
 * transient, so each resolution gets a new provider, along with ContactsApp and its translations.
 * Returns the collection for chaining.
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
