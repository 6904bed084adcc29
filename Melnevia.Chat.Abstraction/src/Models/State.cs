namespace Melnevia.Chat.Abstraction.Models;

/// <summary>
/// Connected is the first member, so a default State reads as Connected.
/// </summary>
public enum State
{
    Connected,
    Connecting,
    Failed,
    Disconnected,
    MisConfigured,
    // Names the client and its screens read for the same states.
    Closed = Disconnected,
    ForceClose = MisConfigured,
    Denied = MisConfigured,
}
