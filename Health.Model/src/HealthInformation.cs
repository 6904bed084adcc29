namespace Health.Model;

/// <summary>
/// What a device's health provider read: the readings, or why there are none.
/// </summary>
public class HealthInformation
{
    public string? Platform { get; set; }
    public string? ErrorMessage { get; set; }
    public bool HasAllPermissions { get; set; }
    public List<PhysicalObservation> Observations { get; set; } = [];
}

/// <summary>
/// One reading of a metric at a point in time.
/// </summary>
public class PhysicalObservation
{
    public PhysicalMetric Metric { get; set; }
    public double Value { get; set; }
    public DateTime Timestamp { get; set; }
}
