/*
 * Request payload naming the public link to open by id.
 */
using Melnevia.Chat.Abstraction.Base;
namespace Link.Model;

public class OpenPublicLinkRequest : BasePayload
{
    public string Id { get; set; } = string.Empty;
}
