using Microsoft.Extensions.DependencyInjection;
using Profile.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;

namespace Profile.Server;

public static class IoC
{
    public static void AddServerProfileApp(this IServiceCollection services)
    {
        // One shared instance serves every request, so keep per-request state out. Registered as
        // a server app like the others, so the host installs it and lets it listen.
        services.AddServerApp<ProfileApp>();
    }
}
