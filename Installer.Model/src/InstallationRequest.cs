/*
 * Request giving the path of a DLL to install, empty by default.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class InstallationRequest : BasePayload
{
    public string DllPath { get; set; } = string.Empty;
}
