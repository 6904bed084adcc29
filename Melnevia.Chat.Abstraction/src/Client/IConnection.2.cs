/*
 * Connect resolves with a ConnectionStatus and Disconnect ends the link; status changes and
 * incoming payloads arrive through async events.
 */
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Abstraction.Client;

public interface IConnection
{
    event Func<ConnectionStatus, Task> ConnectionStatusChange;
    event Func<IPayload, Task> IncomingMessage;
    public Task<ConnectionStatus> Connect();
    public Task Disconnect();
    bool IsConnected { get; }
    public State Status { get; }
}
