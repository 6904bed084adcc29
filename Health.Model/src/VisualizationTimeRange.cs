/*
 * Named time ranges whose explicit values, not ordinals 0–4, are what integer casts return.
 */
namespace Health.Model;

public enum VisualizationTimeRange
{
    Day = 1,
    Week = 7,
    Month = 30,
    Quarter = 90,
    Year = 365,
}
