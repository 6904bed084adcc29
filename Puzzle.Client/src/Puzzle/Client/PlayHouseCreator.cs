using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client;

/// <summary>
/// Data structure identifying the host of the Public Link for Play House.
/// </summary>
public class PlayHouseCreator : BasePayload
{
    /// <summary>
    /// Gets the URL to be used.
    /// </summary>
    public object Url { get; internal set; } = null!;
}
