/*
 * Request whose payload D is encrypted SecuredData, addressed by target and feed user ids.
 */
namespace Melnevia.Chat.Abstraction.Client;
using Base;

public class SendFeedPayloadRequest : BasePayload<SecuredData>
{
    public string TargetUserId { get; set; } = string.Empty;
    public string FeedUserId { get; set; } = string.Empty;
}
