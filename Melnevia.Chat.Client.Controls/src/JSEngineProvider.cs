/*
 * Holds one IJSEngine set through SetEngine. GetEngine returns null until that call, and later
 * calls replace the stored engine.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Controls
{
    public class JSEngineProvider: IJSEngineProvider
    {
        private IJSEngine? engine;

        public JSEngineProvider()
        {
            engine = null;
        }
        public IJSEngine? GetEngine() => engine;

        public void SetEngine(IJSEngine engine)
        {
            this.engine = engine;
        }
    }
}
