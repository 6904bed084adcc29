/*
 * Passes a new ACLTables to ACL.Init during service registration, then returns the collection
 * unchanged for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.ACL;

public static class IoC
{
    public static IServiceCollection RegisterACLTables(this IServiceCollection services)
    {
        Abstraction.ACL.Init(new ACLTables());

        return services;
    }
}
