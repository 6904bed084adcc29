using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// Carries no fields; shown as the chat home, which picks its view from the page address.
/// </summary>
public class ChatMainResponse : BasePayload
{
}
