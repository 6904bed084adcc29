/*
 * Contract for per-app storage type lookup and its rebuild from registrations.
 */
using System.Threading.Tasks;

namespace Storage.Server;

public interface IAppTypeRegistry
{
    bool IsAllowed(string appId, string typeName);
    System.Type? ResolveType(string appId, string typeName);
    Task RefreshAsync();
}
