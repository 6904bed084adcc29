/*
 * Records a user's installed apps as a list of references, each giving its source type and the
 * repository, asset, tag, token or registration id needed to find it again. Every
 * InstalledApplications instance passes the same fixed id to its base constructor.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class InstallationReference
{
    /// <summary>
    /// The aliases share numeric values, so GithubPackage equals GitHubRelease and RegisteredApp
    /// equals RegisteredGithub.
    /// </summary>
    public enum TypeEnum
    {
        GitHubRelease,
        RegisteredGithub,
        LocalDll,
        Web,
        // Names the installer apps use for the same sources.
        GithubPackage = GitHubRelease,
        RegisteredApp = RegisteredGithub,
    }
    /// <summary>
    /// Defaults to GitHubRelease, which is the same value as GithubPackage.
    /// </summary>
    public TypeEnum Type { get; set; } = TypeEnum.GitHubRelease;
    public string RepositoryName { get; set; } = string.Empty;
    public string AssetName { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string RegistrationId { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
}

public class InstalledApplications : BaseUserEntity
{
    public List<InstallationReference> Applications { get; set; } = new List<InstallationReference>();

    public InstalledApplications() : base(InstalledApplicationsId)
    {
    }
    /// <summary>
    /// Static and writable rather than const; the constructor reads whatever value it holds when an
    /// instance is built.
    /// </summary>
    public static string InstalledApplicationsId = "installedApps";


}
