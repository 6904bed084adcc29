/*
 * Base app for thin client contexts; it passes an optional translator through to BaseApp.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public class BaseThinClientApp : BaseApp<IThinClientContext>
{
    protected BaseThinClientApp(ITranslator? translator) : base(translator)
    {
    }
}
