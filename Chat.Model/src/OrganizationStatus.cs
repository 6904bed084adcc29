namespace Chat.Model;

/// <summary>
/// Active is the zero value, so a new organization starts active.
/// </summary>
public enum OrganizationStatus
{
    Active,
    Archived
}
