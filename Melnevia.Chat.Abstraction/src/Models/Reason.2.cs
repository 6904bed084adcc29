/*
 * Connection outcome reasons; UnknownError is value 0, the default.
 */
namespace Melnevia.Chat.Abstraction.Models;

public enum Reason
{
    UnknownError,
    WrongIp,
    TimeOut,
    ConnectionInProgress,
    ClientDisconnect
}
