/*
 * Request naming the id of the app to uninstall, empty by default.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class UninstallRequest : BasePayload
{
    public string Id { get; set; } = string.Empty;
}
