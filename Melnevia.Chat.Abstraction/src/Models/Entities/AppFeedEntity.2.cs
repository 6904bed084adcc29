/*
 * Feed record entity holding a user id and a UTC creation time that is set when the entity is
 * constructed.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Abstraction.Models.Entities;


public class AppFeedEntity : BaseEntity
{
    public string FeedUserId { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
