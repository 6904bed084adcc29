/*
 * Payload that is also a user-owned entity, with a nullable Id and owner, application and
 * conversation ids that start as empty strings.
 */
namespace Melnevia.Chat.Abstraction.Base;

using System.Threading;
using Server;

public class BasePayloadEntity : IPayload, IUserEntity
{
    public string? Id { get; set; }
    /// <summary>
    /// Defaults the same way as BasePayload.Culture, since this class does not derive from it.
    /// </summary>
    public string Culture { get; set; } = Thread.CurrentThread.CurrentCulture.Name;
    public string MelneviaUserId { get; set; } = string.Empty;
    public string ApplicationId { get; set; } = string.Empty;
    public string ConversationId { get; set; } = string.Empty;
}
