using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// Carries no fields; lists the conversations the sender is a member of.
/// </summary>
public class ListOfConversationsRequest : BasePayload
{
}
