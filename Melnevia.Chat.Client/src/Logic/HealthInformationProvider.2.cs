using Health.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Logic
{
    /// <summary>
    /// Windows-specific implementation of health information provider
    /// </summary>
    public class HealthInformationProvider : IHealthInformationProvider
    {
        private readonly ILogger<HealthInformationProvider> _logger;

        public HealthInformationProvider(ILogger<HealthInformationProvider> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Gets aggregated health information (random sample data)
        /// </summary>
        public async Task<HealthInformation> GetHealthInformationAsync()
        {
            // This method never throws. On failure the result carries ErrorMessage and
            // HasAllPermissions is false.
            var healthInfo = new HealthInformation();

            try
            {
                // No health data source on this platform, return random sample data
                await GetWindowsHealthDataAsync(healthInfo);
            }
            catch (Exception ex)
            {
                // Only the exception message is kept, not the stack trace.
                healthInfo.ErrorMessage = $"Error retrieving health data: {ex.Message}";
                healthInfo.HasAllPermissions = false;
            }

            return healthInfo;
        }

        /// <summary>
        /// Checks if health data access permissions are available (placeholder implementation)
        /// </summary>
        public async Task<bool> HasHealthPermissionsAsync()
        {
            // Placeholder implementation - always return false for now
            try
            {
                await Task.CompletedTask;
                // Always false, so callers never see permission granted.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Requests permissions for health data access (placeholder implementation)
        /// </summary>
        public async Task<bool> RequestHealthPermissionsAsync()
        {
            // Placeholder implementation - always return false for now
            try
            {
                await Task.CompletedTask;
                // Always false, whatever the caller asks for.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets health data (random sample data)
        /// </summary>
        private async Task GetWindowsHealthDataAsync(HealthInformation healthInfo)
        {
            // "Randomizer" marks these readings as random samples. Random.Next excludes its upper
            // bound, so steps fall in 1000–9999, heart rate in 60–99, oxygen saturation in 50–99
            // and sleep duration in 6–9. Each value and timestamp is drawn separately.
            healthInfo.Platform = "Randomizer";
            
            // Random sample observations
            healthInfo.Observations = new List<PhysicalObservation>
            {
                new PhysicalObservation { Metric = PhysicalMetric.Steps, Value = new Random().Next(1000, 10000), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.ActiveEnergy, Value = new Random().Next(100, 1000), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.BasicEnergy, Value = new Random().Next(100, 1000), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.HeartRate, Value = new Random().Next(60, 100), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.OxygenSaturation, Value = new Random().Next(50, 100), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.Height, Value = new Random().Next(150, 200), Timestamp = DateTime.UtcNow },
                new PhysicalObservation { Metric = PhysicalMetric.SleepDuration, Value = new Random().Next(6, 10), Timestamp = DateTime.UtcNow }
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
}
