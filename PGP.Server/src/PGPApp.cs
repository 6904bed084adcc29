/*
 * Registers three request handlers that let an authenticated sender read, set once, or replace the
 * public key stored in their own profile. Each handler first rejects an unauthenticated context
 * with a translated "notAuthenticated" error. It then acts only on the sender's own id through the
 * injected user service. Setting refuses a profile that already holds a key, while recreating
 * overwrites without checking.
 */
using PGP.Model;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;

namespace PGP.Server;

public class PGPApp(IMelneviaUserService userService)
	: BaseServerApp(new StaticTranslator(Melnevia.Chat.Crypt.I18N.CryptI18N))
{
	protected override Task ServerOnInit()
	{
		// Each call binds one request type and its response type to the handler that serves it.
		AddAction<UserCryptoProfileRequest, UserCryptoProfileResponse>(AddContact);
		AddAction<RecreateUserCryptoProfileRequest, UserCryptoProfileResponse>(RecreateUserProfile);
		AddAction<UserPublicKeyRequest, UserPublicKeyResponse>(GetUserPublicKey);
		return Task.CompletedTask;
	}

	private async Task<UserPublicKeyResponse> GetUserPublicKey(IMelneviaServerContext context, UserPublicKeyRequest request)
	{
		if (context.IsNotAuthenticated())
		{
			return new UserPublicKeyResponse().WithError(Translator, request, "notAuthenticated");
		}

		var u = await userService.GetProfile(context, context.MelneviaIdSender);
		// A missing profile or a null D yields a null PublicKey, not an error response.
		return new UserPublicKeyResponse
		{
			PublicKey = u?.D?.PublicKey,
		};
	}

	private async Task<UserCryptoProfileResponse> AddContact(IMelneviaServerContext context, UserCryptoProfileRequest request)
	{
		if (context.IsNotAuthenticated())
		{
			return new UserCryptoProfileResponse().WithError(Translator, request, "notAuthenticated");
		}

		var dbProfile = await userService.GetProfile(context, context.MelneviaIdSender);

		// An empty string counts as no key, so a profile holding an empty key can still be set
		// here.
		if (!string.IsNullOrEmpty(dbProfile?.D?.PublicKey))
		{
			// Public key already exists!
			return new UserCryptoProfileResponse().WithError(Translator, request, "cannotOverridePublicKey");
		}

		if (dbProfile?.D != null)
		{
			dbProfile.D.PublicKey = request.PublicKey;
		}
		// The stored key is written even when no profile was found.
		await userService.UpdatePublicKey(context, context.MelneviaIdSender, request.PublicKey);
		return new UserCryptoProfileResponse();
	}

	private async Task<UserCryptoProfileResponse> RecreateUserProfile(IMelneviaServerContext context,
		RecreateUserCryptoProfileRequest request)
	{
		if (context.IsNotAuthenticated())
		{
			return new UserCryptoProfileResponse().WithError(Translator, request, "notAuthenticated");
		}

		// Unlike AddContact, there is no existing-key check, so any stored key is replaced.
		await userService.UpdatePublicKey(context, context.MelneviaIdSender, request.PublicKey);
		return new UserCryptoProfileResponse();
	}
}
