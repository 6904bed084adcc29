/*
 * Reply carrying a user's installed application record or an error.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class InstalledApplicationsResult : BasePayloadWithError<InstalledApplications>
{
}
