/*
 * Reports whether a key import worked and the recovered public key.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class ImportKeyResponse : BasePayloadWithError
{
    public bool Success { get; set; }
    public string PublicKey { get; set; }
}
