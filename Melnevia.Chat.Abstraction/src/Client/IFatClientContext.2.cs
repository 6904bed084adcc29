/*
 * Thin client context extended with access to an IClient.
 */
using Melnevia.Chat.Abstraction.Models;

namespace Melnevia.Chat.Abstraction.Client;

public interface IFatClientContext : IThinClientContext
{
    IClient Client { get; }
}
