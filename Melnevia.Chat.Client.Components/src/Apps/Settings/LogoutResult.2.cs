using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

/// <summary>
/// No fields beyond the error data of its base.
/// </summary>
public class LogoutResult : BasePayloadWithError
{
}
