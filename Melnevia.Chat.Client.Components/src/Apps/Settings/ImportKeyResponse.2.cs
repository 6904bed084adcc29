using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class ImportKeyResponse : BasePayloadWithError
{
    /// <summary>
    /// Failures report their reason in the inherited Message.
    /// </summary>
    public bool Success { get; set; }
    public string? PublicKey { get; set; } = null;
}
