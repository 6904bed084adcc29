/*
 * Carries stored user settings plus whether a private key could be loaded.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class GetSettingsResponse : BasePayload
{
    public Settings Settings { get; set; }
    public bool HasPrivateKey { get; set; }
}
