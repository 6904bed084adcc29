/*
 * Sends a payload to the user with the given melnevia user id.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Abstraction.Server;

public interface ICommsService
{
    Task Send(IPayload data, string melneviaUserId);
}
