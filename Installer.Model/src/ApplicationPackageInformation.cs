/*
 * Describes a package's GitHub release source and the app metadata it carries, with error fields
 * inherited from the base payload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class ApplicationPackageInformation : BasePayloadWithError
{
    public string Repo { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string AssetName { get; set; } = string.Empty;
    public PackageApplicationInfo App { get; set; } = new PackageApplicationInfo();
    public ApplicationPackageInformation()
    {
    }

    /// <summary>
    /// Nullable, unlike the other members, which all start non-null.
    /// </summary>
    public InstallFromGithubRequest? PackageSource { get; set; }
}
