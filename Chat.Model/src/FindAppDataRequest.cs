using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Looks up one entity an app stored in a conversation. TypeName is the type's full name, so a
/// lookup must use the same type that was stored.
/// </summary>
public class FindAppDataRequest : BasePayload
{
    public string ConversationId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public string TypeName { get; set; } = string.Empty;

    public FindAppDataRequest ForType<T>()
    {
        TypeName = typeof(T).FullName!;
        return this;
    }
}
