using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

/// <summary>
/// Response model exposing web-enabled apps.
/// </summary>
public class GetWebAppsResponse : BasePayloadWithError<InstalledApplications>
{
    /// <summary>
    /// Carries the web-enabled apps as a single InstalledApplications record.
    /// </summary>
    public GetWebAppsResponse() { }
    public GetWebAppsResponse(InstalledApplications apps) : base(apps) { }
}
