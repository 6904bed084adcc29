/*
 * Passes a new ACLTables to ACL.Init instead of registering it as a service, then returns services
 * for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Chat.Base.ACL;

public static class IoC
{
    public static IServiceCollection RegisterACLTables(this IServiceCollection services)
    {
        global::Melnevia.Chat.Abstraction.ACL.Init(new ACLTables());
        return services;
    }
}
