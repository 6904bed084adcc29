namespace Chat.Model;

/// <summary>
/// An organization as listed, with the rooms the caller may see.
/// </summary>
public class OrganizationOverview
{
    public string? Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public OrganizationStatus Status { get; set; }
    public List<OrganizationRoomReference> Rooms { get; set; } = [];
}
