/*
 * Wraps an InstalledApplications record as a request payload; the parameterless constructor leaves
 * the payload to the base default.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class InstallApplicationsRequest : BasePayload<InstalledApplications>
{
    public InstallApplicationsRequest()
    {
    }
    public InstallApplicationsRequest(InstalledApplications apps) : base(apps)
    {
    }
}
