/*
 * Approves or rejects a registration by app id; Approve defaults to true, and WebEnabled stays
 * null when not given.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class ConfirmAppRegistrationRequest : BasePayload
{
    public string AppId { get; set; } = string.Empty;
    public bool Approve { get; set; } = true;
    public bool? WebEnabled { get; set; } = null;
}
