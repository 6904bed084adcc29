/*
 * Creates a wrapper for a JavaScript application package and runs its GUI initialization, which
 * injects the scripts, reads the manifest and registers its actions. The ready wrapper is then
 * returned, and any initialization exception reaches the caller.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.JSApplication.Models;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.JSApplication
{
    public class JSApplicationManagerApp : BaseThinClientApp
    {
        public JSApplicationManagerApp() : base(new StaticTranslator())
        {
        }

        public async Task<JSApplicationWrapper> CreateAppInGui(IJSEngineProvider provider, JSApplicationPackage package)
        {
            var app = new JSApplicationWrapper(package);

            await app.InitInGUI(provider);

            return app;
        }
    }
}
