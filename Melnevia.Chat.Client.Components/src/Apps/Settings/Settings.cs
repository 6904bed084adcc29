/*
 * Per-user settings entity whose Id and base name are both the fixed FileName, with the culture
 * defaulting to en-US.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class Settings : BaseUserEntity
{
    public const string FileName = "melnevia-settings";

    public string DisplayName { get; set; } = string.Empty;
    public string UICulture { get; set; } = "en-US";
    public string Id { get; set; } = FileName;
    public Settings() : base(FileName)
    {
    }

    public string? LastEmail { get; set; } = null;
}
