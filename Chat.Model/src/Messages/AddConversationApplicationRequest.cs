using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// Carries no fields of its own yet; no caller sets any.
/// </summary>
public class AddConversationApplicationRequest : BasePayload
{
}
