/*
 * Outcome of one install: the installed app's id, plus inherited error fields.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class InstallationResult : BasePayloadWithError
{
    public string InstalledAppId { get; set; } = string.Empty;
}
