/*
 * Base class for apps that run against IThinClientContext and must supply a translator.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public class BaseThinClientApp : BaseApp<IThinClientContext>
{
    protected BaseThinClientApp(ITranslator translator) : base(translator)
    {
    }
}
