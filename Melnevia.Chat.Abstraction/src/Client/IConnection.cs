/*
 * Describes a connection that opens and closes asynchronously, exposes its state, and raises async
 * events for incoming payloads and status changes.
 */
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Abstraction.Client;

public interface IConnection
{
    event Func<IPayload, Task> IncomingMessage;
    event Func<ConnectionStatus, Task> ConnectionStatusChange;

    Task<ConnectionStatus> Connect();

    Task Disconnect();

    bool IsConnected { get; }
    State Status { get; }
}
