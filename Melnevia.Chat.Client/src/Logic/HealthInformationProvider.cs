/*
 * Reports health information for platforms that have no native health data source.
 * GetHealthInformationAsync returns a HealthInformation holding only the device platform name and
 * an error message, with no observations. Both permission methods always return false. A private
 * helper can instead fill a HealthInformation with randomly generated observations under the
 * platform name "Randomizer". Every method completes synchronously and only awaits
 * Task.CompletedTask to fit the async interface.
 */
using Health.Model;
using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Client.Logic;

/// <summary>
/// Health information provider implementation for platforms without native health data
/// </summary>
public class HealthInformationProvider : IHealthInformationProvider
{
    private readonly ILogger<HealthInformationProvider> _logger;

    public HealthInformationProvider(ILogger<HealthInformationProvider> logger)
    {
        _logger = logger;
    }

    public async Task<HealthInformation> GetHealthInformationAsync()
    {
        var healthInfo = new HealthInformation();

        try
        {
                // The platform comes from MAUI's DeviceInfo, so callers can tell which platform
                // reported the missing support.
                healthInfo.Platform = DeviceInfo.Platform.ToString();
                healthInfo.ErrorMessage = "Health data not supported on this platform";
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            // On failure, the exception message replaces the unsupported-platform text and
            // permissions are reported as not granted.
            healthInfo.ErrorMessage = $"Error retrieving health data: {ex.Message}";
            healthInfo.HasAllPermissions = false;
        }

        return healthInfo;
    }

    public async Task<bool> HasHealthPermissionsAsync()
    {
        try
        {
            await Task.CompletedTask;
            // Permissions can never be granted here, so callers should treat health data as
            // unavailable.
            return false;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> RequestHealthPermissionsAsync()
    {
        try
        {
            await Task.CompletedTask;
            // A request cannot succeed on this platform, so the result is false whether or not
            // anything throws.
            return false;
        }
        catch
        {
            return false;
        }
    }

    private async Task GetWindowsHealthDataAsync(HealthInformation healthInfo)
    {
        healthInfo.Platform = "Randomizer";
        // Each value comes from Random.Shared.Next, whose upper bound is exclusive; for example,
        // Steps falls in 1000 to 9999 and SleepDuration in 6 to 9, and every observation is
        // stamped with the same current UTC time.
        healthInfo.Observations = new List<PhysicalObservation>{ 
              new PhysicalObservation { Metric = PhysicalMetric.Steps, Value = System.Random.Shared.Next(1000, 10000), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.Calories, Value = System.Random.Shared.Next(100, 1000), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.Energy, Value = System.Random.Shared.Next(100, 1000), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.HeartRate, Value = System.Random.Shared.Next(60, 100), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.BloodOxygen, Value = System.Random.Shared.Next(50, 100), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.BloodPressureSystolic, Value = System.Random.Shared.Next(150, 200), Timestamp = DateTime.UtcNow },
              new PhysicalObservation { Metric = PhysicalMetric.SleepDuration, Value = System.Random.Shared.Next(6, 10), Timestamp = DateTime.UtcNow }
        };

        try
        {
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            healthInfo.ErrorMessage = $"Windows health data error: {ex.Message}";
            healthInfo.HasAllPermissions = false;
        }
    }
}
