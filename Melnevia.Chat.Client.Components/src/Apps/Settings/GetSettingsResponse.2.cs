using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class GetSettingsResponse : BasePayload
{
    /// <summary>
    /// Null when the settings service returns nothing.
    /// </summary>
    public Settings? Settings { get; set; }
    /// <summary>
    /// False whenever the key could not be initialised or loaded.
    /// </summary>
    public bool HasPrivateKey { get; set; }
}
