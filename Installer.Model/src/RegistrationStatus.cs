namespace Installer.Model;

/// <summary>
/// Status of an application registration request.
/// </summary>
public enum RegistrationStatus
{
    /// <summary>
    /// Pending is the zero value, so an unset status reads as Pending.
    /// </summary>
    Pending,
    Approved,
    Rejected
}
