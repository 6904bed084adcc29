using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class ImportKeyRequest : BasePayloadWithError
{
    /// <summary>
    /// Empty until the user enters a phrase; ImportKey rejects blank input.
    /// </summary>
    public string MnemonicPhrase { get; set; } = string.Empty;
}
