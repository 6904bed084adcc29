/*
 * Kinds of physical measurement, covering activity, vital signs, body size and sleep.
 */
namespace Health.Model;

public enum PhysicalMetric
{
    Steps,
    Distance,
    CaloriesBurned,
    HeartRate,
    BloodPressureSystolic,
    BloodPressureDiastolic,
    Weight,
    Height,
    SleepHours
}
