/*
 * Changes an app's settings by id; a null flag leaves that setting unspecified.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;
public class UpdateAppSettingsRequest : BasePayload
{
    public string AppId { get; set; } = string.Empty;
    public bool? WebEnabled { get; set; } = null;
    public bool? Disabled { get; set; } = null;
}
