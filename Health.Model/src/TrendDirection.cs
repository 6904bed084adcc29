/*
 * Defines four named categories for describing how a trend moves.
 */
namespace Health.Model;

public enum TrendDirection
{
    Increasing,
    Decreasing,
    Stable,
    Fluctuating,
}
