/*
 * Feed record for a feed user, stamped with the UTC time it was created.
 */
namespace Melnevia.Chat.Abstraction.Models.Entities;
using Base;

public class AppFeedEntity : BaseEntity
{
    public string FeedUserId { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
