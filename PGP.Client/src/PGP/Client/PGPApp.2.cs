/*
 * Client app that, when initialized, maps two crypto request types to handlers. Each handler
 * passes its request unchanged to the context's client and returns the typed response it gets
 * back.
 */
namespace PGP.Client;

using System.Threading.Tasks;

using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;

using PGP.Model;
using Melnevia.Chat.Base.I18N;

public class PGPApp : BaseFatClientApp
{
    /// <summary>
    /// The base class gets a translator built from the crypto I18N resources.
    /// </summary>
    public PGPApp() : base(new StaticTranslator(Melnevia.Chat.Crypt.I18N.CryptI18N))
    {
    }

    protected override Task OnInit()
    {
        // Each registration pairs a request type with its response type and handler method.
        this.AddAction<UserCryptoProfileRequest, UserCryptoProfileResponse>(this.UpdateUserProfile);
        this.AddAction<UserPublicKeyRequest, UserPublicKeyResponse>(this.GetUserPublicKey);
        return Task.CompletedTask;
    }

    public async Task<UserPublicKeyResponse> GetUserPublicKey(IFatClientContext context, UserPublicKeyRequest request)
    {
        var response = await context.Client.Request<UserPublicKeyResponse>(request);
        return response;
    }

    public async Task<UserCryptoProfileResponse> UpdateUserProfile(IFatClientContext context, UserCryptoProfileRequest request)
    {
        var response = await context.Client.Request<UserCryptoProfileResponse>(request);
        return response;
    }
}
