/*
 * Display time spans; casting a member to int gives its length in days, such as Month as 30.
 */
namespace Health.Model;

public enum VisualizationTimeRange
{
    Day = 1,
    Week = 7,
    Month = 30,
    Quarter = 90,
    Year = 365
}
