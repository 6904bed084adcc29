namespace Melnevia.Chat.Abstraction.Models;

/// <summary>
/// The first member, UnknownError, is the default value 0.
/// </summary>
public enum Reason
{
    UnknownError,
    WrongIp,
    TimeOut,
    ConnectionInProgress,
    ClientDisconnect,
    Authentication,
    // Names the MQTT transport reports for the same reasons.
    TransportUnknown = UnknownError,
    ConnectionTimeout = TimeOut,
    Connecting = ConnectionInProgress,
    Disconnected = ClientDisconnect,
}
