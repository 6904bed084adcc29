/*
 * Request carrying registration entities to display, along with the caller's installed references,
 * their registration ids and a root flag. Only the two-argument constructor fills
 * InstalledRegistrationIds.
 */
using Melnevia.Chat.Abstraction.Base;
using System.Collections.Generic;

namespace Installer.Model;

public class ShowRegisteredAppsRequest : BasePayload<List<AppRegistrationEntity>>
{
    public List<string> InstalledRegistrationIds { get; set; } = new();
    public List<InstallationReference> InstalledApplications { get; set; } = new();
    public bool IsRoot { get; set; } = false;
    public ShowRegisteredAppsRequest()
    {
    }

    public ShowRegisteredAppsRequest(List<AppRegistrationEntity> list) : base(list)
    {
    }

    public ShowRegisteredAppsRequest(List<AppRegistrationEntity> list, List<string> installedIds)
        : base(list)
    {
        // Stores the caller's list reference, so later changes to that list show here.
        this.InstalledRegistrationIds = installedIds;
    }
}
