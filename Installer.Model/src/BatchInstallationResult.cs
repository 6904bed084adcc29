/*
 * Payload gathering several InstallationResult entries; the list starts empty, never null.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class BatchInstallationResult : BasePayload
{
    public List<InstallationResult> InstallationResults { get; set; } = new();
}
