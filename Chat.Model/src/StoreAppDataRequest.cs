using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// Stores an app's entity in a conversation. The type name comes from the static type T, not the
/// runtime type of data.
/// </summary>
public class StoreAppDataRequest : BasePayload<object>
{
    public string ConversationId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
    public string TypeName { get; set; } = string.Empty;

    public StoreAppDataRequest ForEntity<T>(T data)
    {
        TypeName = typeof(T).FullName!;
        D = data;
        return this;
    }
}
