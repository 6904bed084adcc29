/*
 * Holds one app registration: who asked for it and when, its review status and reviewer, the
 * GitHub release it installs from, and flags that mark it for web use or switch it off. Each new
 * instance starts Pending, with RequestedAt set when it is constructed.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class AppRegistrationEntity : BaseEntity
{
    public string AppName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string RequestedBy { get; set; } = string.Empty;
    public DateTime RequestedAt { get; set; } = DateTime.UtcNow;
    public RegistrationStatus Status { get; set; } = RegistrationStatus.Pending;
    public string ConfirmedBy { get; set; } = string.Empty;
    /// <summary>
    /// Null until a confirmation sets it; ConfirmedBy starts as an empty string.
    /// </summary>
    public DateTime? ConfirmedAt { get; set; }
    public string Repo { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string AssetName { get; set; } = string.Empty;
    public ApplicationPackageInformation PackageInfo { get; set; } = new();
    public string? GithubToken { get; set; }
    public bool WebEnabled { get; set; } = false;
    public bool Disabled { get; set; } = false;
}
