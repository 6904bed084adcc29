using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Client.Components.Apps.Share
{
    /// <summary>
    /// Payload that wraps another payload to be shared and carries its culture.
    /// </summary>
    public class ShareRequest : IPayload
    {
        public IPayload Data { get; set; }
        public string Culture { get; set; }
    }

    /// <summary>
    /// Generic variant that adds a typed payload D, limited to reference IPayload types.
    /// </summary>
    public class ShareRequest<T> : ShareRequest
        where T: class, IPayload
    {
        public T D { get; set; }
    }
}
