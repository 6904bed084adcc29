/*
 * Async contract for reading health data and checking or requesting permissions.
 */
using System.Threading.Tasks;

namespace Health.Model;

public interface IHealthInformationProvider
{
    Task<HealthInformation?> GetHealthInformationAsync();
    Task<bool> HasHealthPermissionsAsync();
    Task<bool> RequestHealthPermissionsAsync();
}
