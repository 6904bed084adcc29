/*
 * Registers the server-side applications, their translations, one repository and supporting
 * singleton services into a dependency-injection container through a single extension method meant
 * for startup. Model objects are constructed first, then each application's registrations are
 * added, and the static type resolver is initialized last, after every registration.
 */
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base.Server;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Chat.Applications.Server {
    public static class IoC {
        /// <summary>
        /// The optional configuration is used only by the installer registration, which may
        /// therefore receive null; the same collection is returned so calls can be chained.
        /// </summary>
        public static IServiceCollection AddAppsServerApplications(this IServiceCollection services, IConfiguration configuration = null) {
            // Runs before any registration, so whatever these constructors do has already happened
            // when the applications are added.
            AddApplicationModels();

            services.AddServerApp<global::Ixdetia.Server.Plus10App>();
            services.AddTranslations<global::Ixdetia.Model.Translations>();

            services.AddServerApp<SignIn.Server.SignInApp>();
            services.AddSingleton<Melnevia.Chat.Base.Server.Abstractions.IMelneviaUserService, SignIn.Server.MelneviaUserService>();
            services.AddSingleton<Melnevia.Chat.Base.Server.Abstractions.IEmailValidator, SignIn.Server.EmailValidator>();
            services.AddSingleton<SignIn.Server.IGoogleIdTokenValidator, SignIn.Server.GoogleIdTokenValidator>();

            services.AddServerApp<Storage.Server.StorageApp>();
            services.AddTranslations<Storage.Client.Translations>();
            services.AddSingleton<Storage.Server.DynamicTypeCompiler>();
            services.AddSingleton<Storage.Server.IAppTypeRegistry, Storage.Server.AppTypeRegistry>();

            services.AddServerApp<Link.Server.LinkApp>();

            services.AddRepository<Contacts.Model.AddressBook>();
            services.AddTranslations<Contacts.Client.T>();
            services.AddServerApp<Contacts.Server.ContactsApp>();

            services.AddServerApp<global::Chat.Server.ChatApp>();
            services.AddServerApp<global::Chat.Server.OrganizationApp>();

            services.AddServerApp<PGP.Server.PGPApp>();

            Installer.Server.IoC.AddInstallerServer(services, configuration);

            // Maps the common resolver interface to the base implementation as one shared instance
            // per container.
            services.AddSingleton<Melnevia.Chat.Common.ITypeResolver, Melnevia.Chat.Base.TypeResolver>();
			Profile.Server.IoC.AddServerProfileApp(services);

			// A static call with no arguments, placed after all registrations; it runs each time
			// this method is called.
			TypeResolver.Init();
            return services;
        }

        /// <summary>
        /// The created objects are discarded at once, so only their construction has any effect.
        /// </summary>
        public static void AddApplicationModels() {
			new PGP.Model.UserCryptData();
			new Installer.Model.InstalledApplications();
        }
    }

}
