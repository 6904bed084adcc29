// Stand-in for the Melnevia server program, which loads the server apps and is not part of this
// code. It does the host's part and no more: an MQTT broker on 127.0.0.1, the server apps as 020
// registers them, and the services the apps take from their host (transport, context, sessions,
// in-memory store, mail outbox, a Google sign-in stand-in). Settings come from appsettings.json
// beside the program and from the command line (e.g. --Server:Port=1884).
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Applications.Server;
using Melnevia.Chat.Id;
using Melnevia.Chat.JSCommon;
using Melnevia.Chat.Logic.Common;
using Melnevia.Chat.Server.Logic;
using Melnevia.Chat.Server.Logic.Models;
using Melnevia.Chat.Transport.Mqtt;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SignIn.Server;

namespace MelneviaServer;

public static class Program
{
    public static Task Main(string[] args) => CreateHost(args).RunAsync();

    public static IHost CreateHost(params string[] args)
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        var configuration = builder.Configuration;
        var services = builder.Services;
        IdFactory.Init();

        services.Configure<ServerOptions>(configuration.GetSection(ServerOptions.Section));
        services.Configure<EmailConfig>(configuration.GetSection("Email"));
        // The server's own connection to the broker it runs.
        services.Configure<ClientConfig>(config =>
        {
            config.Prefix = "server-";
            config.Server = "127.0.0.1";
            config.Port = configuration.GetSection(ServerOptions.Section).Get<ServerOptions>()?.Port ?? new ServerOptions().Port;
        });

        services.AddSingleton<MemoryRepository>();
        services.AddSingleton<IRepository>(sp => sp.GetRequiredService<MemoryRepository>());
        services.AddSingleton<IRepoProvider>(sp => sp.GetRequiredService<MemoryRepository>());
        services.AddSingleton<IEmailService, OutboxEmailService>();
        services.AddSingleton<IUserSessions, UserSessions>();
        services.AddSingleton<UrlHandlerService>();
        services.AddSingleton<IPocoCreator, ArgumentCreator>();
        services.AddSingleton<IServerTransport, MqServerTransport>();
        services.AddSingleton<IPlatformServices, ServerPlatformServices>();
        services.AddSingleton<IControlService, ServerControlService>();
        services.AddSingleton<IApplicationInstaller, ApplicationInstaller>();

        services.AddAppsServerApplications(configuration);
        // Registered after 020's validator, so the stand-in is the one resolved.
        services.AddSingleton<IGoogleIdTokenValidator, GoogleIdTokenStandIn>();

        services.AddHostedService<Broker>();
        services.AddSingleton<ServerHost>();
        services.AddSingleton<IMelneviaServer>(sp => sp.GetRequiredService<ServerHost>());
        services.AddHostedService(sp => sp.GetRequiredService<ServerHost>());
        return builder.Build();
    }
}
