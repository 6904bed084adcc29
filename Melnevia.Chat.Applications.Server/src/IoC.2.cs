/*
 * Registers the server-side apps, their translations, one repository and supporting singletons in
 * the dependency injection container, then returns the same collection. Besides registering
 * services, the method constructs two model objects and initializes the type resolver, so calling
 * it also runs that static setup.
 */
using Contacts.Client;
using Contacts.Model;
using Contacts.Server;
using Installer.Server;
using Ixdetia.Model;
using Ixdetia.Server;
using PGP.Server;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base.Server;
using SignIn.Server;
using Storage.Client;
using Storage.Server;
using Profile.Server;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Installer.Model;

namespace Melnevia.Chat.Applications.Server;

public static class IoC
{
  public static IServiceCollection AddAppsServerApplications(this IServiceCollection services, IConfiguration? configuration = null)
  {
    // Runs before any registration; the objects it builds are discarded, so only their
    // construction matters.
    AddApplicationModels();
    
    services.AddServerApp<Plus10App>();
    services.AddTranslations<Ixdetia.Model.Translations>();

    services.AddServerApp<SignInApp>();
    // Bound as singletons to base abstractions, so the container hands every consumer one shared
    // instance.
    services.AddSingleton<Melnevia.Chat.Base.Server.Abstractions.IMelneviaUserService, MelneviaUserService>();
    services.AddSingleton<Melnevia.Chat.Base.Server.Abstractions.IEmailValidator, EmailValidator>();
    services.AddTranslations<SignIn.Server.T>();

    services.AddServerApp<StorageApp>();
    services.AddTranslations<Storage.Client.Translations>();
    services.AddSingleton<DynamicTypeCompiler>();
    services.AddSingleton<IAppTypeRegistry, AppTypeRegistry>();

    services.AddServerApp<Link.Server.LinkApp>();

    services.AddRepository<AddressBook>();
    services.AddTranslations<Contacts.Client.T>();
    services.AddServerApp<ContactsApp>();

    services.AddServerApp<global::Chat.Server.ChatApp>();

    services.AddServerApp<PGPApp>();

    // The optional configuration goes only to the installer registration, and may be null.
    services.AddInstallerServer(configuration);
    services.AddSingleton<Melnevia.Chat.Common.ITypeResolver, Melnevia.Chat.Base.TypeResolver>();

    // Register profile server services
    services.AddServerProfileApp();

    // Initialize type resolver
    Melnevia.Chat.Base.TypeResolver.Init();

    return services;
  }

  public static void AddApplicationModels()
  {
    // Each new object is dropped at once; nothing keeps a reference.
    new PGP.Model.UserCryptData();
    new InstalledApplications();
  }
}
