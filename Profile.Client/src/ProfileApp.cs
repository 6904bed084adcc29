/*
 * Fat-client profile application whose initialisation does nothing. Get returns a
 * GetProfileResponse: it is requested through the client when signed in, and built locally
 * otherwise.
 */
using System.Threading.Tasks;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;

using Profile.Model;

namespace Profile.Client
{
    public class ProfileApp : BaseFatClientApp
    {
        public ProfileApp(ITranslator<T> translator) : base(translator)
        {
        }
        protected override Task OnInit()
        {
            return Task.CompletedTask;
        }

        public async Task<GetProfileResponse> Get(IFatClientContext arg)
        {
            GetProfileResponse p;
            // A signed-out client sends no request and gets a response whose User is null.
            if (arg.Client.IsSignedIn)
            {
                p = await arg.Client.Request<GetProfileResponse>(new GetProfileRequest());
                // Any error in the requested response is passed to ThrowIfError before the
                // response is returned.
                p.ThrowIfError(null);
            }
            else p = new GetProfileResponse { User = null };
            return p;
        }
    }
}
