/*
 * Holds the root user id; when it is empty, no caller counts as root.
 */
namespace Installer.Server
{
    public class InstallerServerOptions
    {
        public const string Section = "InstallerServer";

        public string RootMelneviaId { get; set; } = string.Empty;
    }
}
