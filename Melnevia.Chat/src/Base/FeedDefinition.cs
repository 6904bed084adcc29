/*
 * Records that the app with this id publishes a feed.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base;

public class FeedDefinition : IFeedDefinition
{
    public string AppId { get; set; } = string.Empty;
}
