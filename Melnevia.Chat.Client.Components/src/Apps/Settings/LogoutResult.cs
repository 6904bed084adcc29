/*
 * Empty result type; only the base error payload members apply.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class LogoutResult : BasePayloadWithError
{
}
