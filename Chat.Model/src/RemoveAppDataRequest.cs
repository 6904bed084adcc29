using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Removes one entity an app stored in a conversation; TypeName is the type's full name.
/// </summary>
public class RemoveAppDataRequest : BasePayload
{
    public string ConversationId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public string TypeName { get; set; } = string.Empty;

    public RemoveAppDataRequest ForEntity<T>()
    {
        TypeName = typeof(T).FullName!;
        return this;
    }
}
