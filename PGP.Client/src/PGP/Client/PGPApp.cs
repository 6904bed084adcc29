/*
 * Client application that registers three request handlers during initialization, each forwarding
 * a request to the server through the context's client and returning the typed response.
 * Recreation sends a separate request type built from the public key, while updating and key
 * lookup pass the request through unchanged.
 */
using System.Threading.Tasks;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Base.I18N;

using static Melnevia.Chat.Crypt.I18N;

using PGP.Model;

namespace PGP.Client
{
  /// <summary>
  /// All businesses logic will be included here
  /// </summary>
  public class PGPApp : BaseFatClientApp
  {
    public PGPApp()
      : base(new StaticTranslator(CryptI18N))
    {
    }

#region Triggers

#region Parent Interface
    protected override Task OnInit()
    {
      AddAction<UserCryptoProfileRequest, UserCryptoProfileResponse>(UpdateUserProfile);
      // Takes the update action's request; it is sent to the server as a replacement of the key.
      AddAction<UserCryptoProfileRequest, UserCryptoProfileResponse>(RecreateUserProfile);
      AddAction<UserPublicKeyRequest, UserPublicKeyResponse>(GetUserPublicKey);

      // Registration is synchronous, so an already completed task is returned.
      return Task.CompletedTask;
    }
#endregion

    public async Task<UserPublicKeyResponse> GetUserPublicKey(
      IFatClientContext context,
      UserPublicKeyRequest request
    )
    {
      // Forwards the request unchanged and awaits the server's typed reply.
      return await context.Client.Request<UserPublicKeyResponse>(request);
    }

    public async Task<UserCryptoProfileResponse> RecreateUserProfile(
      IFatClientContext context,
      UserCryptoProfileRequest request
    )
    {
      // Copies only PublicKey, so any other fields of the incoming request are not sent.
      return await context.Client.Request<UserCryptoProfileResponse>(new RecreateUserCryptoProfileRequest { PublicKey = request.PublicKey });
    }

    public async Task<UserCryptoProfileResponse> UpdateUserProfile(
      IFatClientContext context,
      UserCryptoProfileRequest request
    )
    {
      return await context.Client.Request<UserCryptoProfileResponse>(request);
    }
#endregion
  }
}
