/*
 * Share payload holding the wrapped data and its culture; the generic form adds a typed D.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Client.Controls.Resources;

namespace Melnevia.Chat.Client.Components.Apps.Share;

public class ShareRequest : IPayload
{
    public IPayload? Data { get; set; } = null;
    public string? Culture { get; set; } = null;
}

public class ShareRequest<T> : ShareRequest where T : class, IPayload
{
    public T D { get; set; } = null!;
}
