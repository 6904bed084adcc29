namespace Health.Model;

/// <summary>
/// Enum representing different types of physical activity measurements
/// </summary>
public enum PhysicalMetric
{
    /// <summary>
    /// Values follow declaration order from zero, so add new members only at the end.
    /// </summary>
    Steps,
    Distance,
    CaloriesBurned,
    HeartRate,
    BloodPressureSystolic,
    BloodPressureDiastolic,
    Weight,
    Height,
    SleepHours,
    Energy,
    BloodOxygen,
    // Names the device providers use for the same metrics.
    Calories = CaloriesBurned,
    SleepDuration = SleepHours,
}
