/*
 * Names a GitHub repository to install from, with an optional tag and access token that stay null
 * when absent.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class InstallFromGithubRequest : BasePayload
{
    public string Id { get; set; } = string.Empty;
    public string Repo { get; set; } = string.Empty;
    public string? Tag { get; set; }
    public string? Token { get; set; }
}
