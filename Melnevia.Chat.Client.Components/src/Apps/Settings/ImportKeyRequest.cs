/*
 * Carries the mnemonic phrase the user enters to restore keys.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class ImportKeyRequest : BasePayloadWithError
{
    public string MnemonicPhrase { get; set; } = string.Empty;
}
