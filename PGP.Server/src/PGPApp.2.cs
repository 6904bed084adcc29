/*
 * Registers two authenticated actions for the sender's public key: one returns the stored key, the
 * other stores it once. Both load the sender's profile through the injected user service, and the
 * store action checks that profile first, so a key can only be written while none is set.
 */
using PGP.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.I18N;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Melnevia.Chat.Base.Server.Models;
using static Melnevia.Chat.Crypt.I18N;

namespace PGP.Server;

public class PGPApp(IMelneviaUserService userService) : BaseServerApp(new StaticTranslator(CryptI18N))
{
    protected override Task ServerOnInit()
    {
        // Despite its name, AddContact stores the sender's own public key.
        AddAction<UserCryptoProfileRequest, UserCryptoProfileResponse>(AddContact);
        AddAction<UserPublicKeyRequest, UserPublicKeyResponse>(GetUserPublicKey);
        
        return Task.CompletedTask;
    }

    private async Task<UserPublicKeyResponse> GetUserPublicKey(
        IMelneviaServerContext context,
        UserPublicKeyRequest request
    )
    {
        // Unauthenticated callers get a translated "notAuthenticated" error and no profile lookup.
        if (context.IsNotAuthenticated())
        {
            return new UserPublicKeyResponse().WithError(Translator, request, "notAuthenticated");
        }

        MelneviaUserPayload profile = await userService.GetProfile(context, context.MelneviaIdSender);
        // A missing profile or missing data yields a null key rather than an error.
        return new UserPublicKeyResponse { PublicKey = profile?.D?.PublicKey };
    }
    
    private async Task<UserCryptoProfileResponse> AddContact(
        IMelneviaServerContext context,
        UserCryptoProfileRequest request
    )
    {
        if (context.IsNotAuthenticated())
        {
            return new UserCryptoProfileResponse().WithError(Translator, request, "notAuthenticated");
        }
        
        MelneviaUserPayload profile = await userService.GetProfile(context, context.MelneviaIdSender);
        
        // A null or empty key counts as unset, so a profile holding "" can still be written.
        if (!string.IsNullOrEmpty(profile?.D?.PublicKey))
        {
            return new UserCryptoProfileResponse().WithError(Translator, request, "cannotOverridePublicKey");
        }

        // Sets the key on the loaded profile, when it has data, and also persists it through UpdatePublicKey.
        if (profile?.D != null)
        {
            profile.D.PublicKey = request.PublicKey;
        }

        await userService.UpdatePublicKey(context, context.MelneviaIdSender, request.PublicKey);
        
        // An empty response with no error signals success.
        return new UserCryptoProfileResponse();
    }
}
