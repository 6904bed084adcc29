/*
 * Describes the signed-in user's identity and key; MnemonicPhrase stays null when no phrase was
 * loaded or created.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class MelneviaIdentityResponse : BasePayloadWithError
{
    public string Id { get; set; } = string.Empty;

    public string PublicKey { get; set; } = string.Empty;  

    public string Name { get; set; } = string.Empty;

    public string? MnemonicPhrase { get; set; }
}
