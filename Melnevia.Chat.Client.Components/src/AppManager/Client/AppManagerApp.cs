/*
 * Defines a client app that, during initialisation, passes ListApps to AddAction as a typed action
 * from ListAppsRequest to ListAppsResponse, and translates through a StaticTranslator built from
 * AppManager.Model.I18N.set.
 */
using AppManager.Model;
using Chat.Client;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using System.Threading.Tasks;

namespace AppManager.Client
{
    public class AppManagerApp : BaseFatClientApp
    {
        public AppManagerApp() : base(new StaticTranslator(AppManager.Model.I18N.set))
        {
        }

        protected override Task OnInit()
        {
            AddAction<ListAppsRequest, ListAppsResponse>(ListApps);
            return base.OnInit();
        }

        public async Task<ListAppsResponse> ListApps(IFatClientContext context, ListAppsRequest argument)
        {
            // Both parameters are ignored, and each call yields a newly constructed response.
            return new ListAppsResponse();
        }
    }
}
