/*
 * Possible shapes of a trend: rising, falling, flat, or irregular.
 */
namespace Health.Model;

public enum TrendDirection
{
    Increasing,
    Decreasing,
    Stable,
    Fluctuating
}
