using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class Settings : BaseUserEntity
{
    /// <summary>
    /// FileName doubles as the default Id and the base constructor argument.
    /// </summary>
    public const string FileName = "melnevia-settings";
    public string DisplayName { get; set; } = string.Empty;
    public string UICulture { get; set; } = "en-US";
    /// <summary>
    /// Hides the base Id, so code typed as BaseUserEntity sees the base value instead.
    /// </summary>
    public new string Id { get; set; } = FileName;

    public Settings()
        : base(FileName)
    {
    }

    public string? LastEmail { get; set; }
}
