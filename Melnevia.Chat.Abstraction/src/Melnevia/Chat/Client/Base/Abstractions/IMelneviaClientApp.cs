using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Base.Abstractions;

/// <summary>
/// App that runs on the client with a fat client context.
/// </summary>
public interface IMelneviaClientApp : IApp<IFatClientContext>
{
}
