/*
 * Records the id of an app that registered a feed; BaseApp.RegisterFeed creates these.
 */
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base;

public class FeedDefinition : IFeedDefinition
{
    public string AppId { get; set; } = string.Empty;
}
