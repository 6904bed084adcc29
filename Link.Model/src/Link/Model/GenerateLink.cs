/*
 * Payload types for generating, fetching, listing and deleting public links. A link pairs a
 * MelneviaAction with an ordered list of key/value arguments.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;

namespace Link.Model
{
    public class GenerateLinkRequest : BasePayload
    {
        public GenerateLinkRequest()
        {
        }

        /// <summary>
        /// Arguments may be null or empty. Each tuple is appended to the already initialized list
        /// as a KV, so ("id","7") yields one KV with K "id" and V "7".
        /// </summary>
        public GenerateLinkRequest(MelneviaAction action, string culture, params (string arg, string value)[] arguments)
        {
            Action = action;
            Culture = culture;
            if (arguments is not null && arguments.Length > 0)
            {
                Arguments.AddRange(arguments.Select(x => new KV(x.arg, x.value)));
            }
        }

        public MelneviaAction Action { get; set; }
        public List<KV> Arguments { get; set; } = [];
    }
    
    public class GenerateLinkResponse : BasePayload
    {
        public string Url { get; set; } = string.Empty;
    }
    
    public class GetPublicLinkRequest : BasePayload
    {
        public string? Id { get; set; }
    }

    public class GetPublicLinkResponse : BasePayloadWithError
    {
        public MelneviaAction? Action { get; set; }
        public List<KV> Data { get; set; } = [];
    }
    
    /// <summary>
    /// As a record, two KV instances with equal K and V compare equal.
    /// </summary>
    public record KV
    {
        public KV(string k, string v)
        {
            K = k;
            V = v;
        }

        public string K { get; set; }
        public string V { get; set; }
    }
    
    public class LinkListRequest : BasePayload
    {        
    }

    public class DeleteLinkRequest : BasePayload
    {
        public string? Id { get; set; }
    }
}
