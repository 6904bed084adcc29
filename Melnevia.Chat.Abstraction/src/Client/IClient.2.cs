/*
 * Client contract: Init returns a success flag, sign-in changes arrive through an async event, and
 * payloads go out via Send or a typed Request.
 */
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Abstraction.Client;

public interface IClient
{
    Task Send(IPayload payload);
    Task<bool> Init();
    bool IsSignedIn { get; }
    event Func<MelneviaConnectionStatus, Task> SignedInStatusChange;
    Task<TResponse> Request<TResponse>(IPayload payload) where TResponse : class, IPayload;
}
