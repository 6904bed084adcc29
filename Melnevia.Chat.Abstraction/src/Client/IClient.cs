/*
 * Declares a client that sends payloads one-way or as typed requests, reports sign-in state, and
 * raises an async event on status change.
 */
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Abstraction.Client;

public interface IClient
{
    Task Send(IPayload payload);
    Task<TResponse> Request<TResponse>(IPayload payload) where TResponse : class, IPayload;
    Task<bool> Init();
    bool IsSignedIn { get; }
    event Func<MelneviaConnectionStatus, Task> SignedInStatusChange;
}
