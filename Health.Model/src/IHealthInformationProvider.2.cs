/*
 * Async contract for reading health data and checking or requesting access.
 */
using System.Threading.Tasks;

namespace Health.Model;

public interface IHealthInformationProvider
{
    Task<HealthInformation> GetHealthInformationAsync();
    Task<bool> HasHealthPermissionsAsync();
    Task<bool> RequestHealthPermissionsAsync();
}
