/*
 * Keeps the signed-in user's PGP keys and uses them to encrypt and decrypt serialized payloads.
 * Init resolves the PGP application id, subscribes to sign-in changes and sets up keys if a user
 * is already signed in. Setup loads keys from per-user device storage. If none are stored, it
 * refuses to continue when the server already has a public key; otherwise it generates keys,
 * stores them and publishes the public key. Signing out replaces the keys with an empty record,
 * which the decrypt methods detect through its null PublicKey.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Common;
using System.Security.Cryptography;

namespace Melnevia.Chat.Crypt;

public class PgpCryptService : ICrypt
{
    private readonly ILocalClientStorageProvider deviceStorageProvider;
    private readonly ISessionService sessionService;
    private readonly IApplicationManager manager;
    private readonly IApplicationRunner applicationRunner;

    private ITranslator translator;
    /// <summary>
    /// Assigned only in SetupCryptForMelneviaUser, so Load and ImportKeys need setup to have run
    /// first.
    /// </summary>
    private IUserStorage _userStorage = null;
    private PGP.Model.UserCryptData _userKeys = null;
    private string pgpAppId = string.Empty;

    public PgpCryptService(
        ILocalClientStorageProvider deviceStorageProvider,
        ISessionService sessionService,
        IApplicationManager manager,
        IApplicationRunner applicationRunner)
    {
        this.deviceStorageProvider = deviceStorageProvider;
        this.sessionService = sessionService;
        this.manager = manager;
        this.applicationRunner = applicationRunner;
        translator = new StaticTranslator(I18N.CryptI18N);
        // Starts with an empty, non-null record so PublicKey reads return null instead of
        // throwing.
        ClearUserKeys();
    }

    private async Task SetupCryptForMelneviaUser(string userId)
    {
        if (userId == null)
        {
            ClearUserKeys();
            return;
        }

        // pgpAppId is set by Init before any setup path runs, so storage is scoped to the user and
        // that application.
        _userStorage = deviceStorageProvider.GetStorage(userId, pgpAppId);
        _userKeys = await Load();

        if (_userKeys == null)
        {
            // Check if user already has public key on server (conflict or recovery state)
            var publicKeyResponse = await applicationRunner.RunAction<PGP.Client.PGPApp>(
                "GetUserPublicKey",
                new PGP.Model.UserPublicKeyRequest()) as PGP.Model.UserPublicKeyResponse;

            // A server key with no local keys means the keys were made elsewhere, so the user must
            // recover with the mnemonic instead of creating a new pair.
            if (!string.IsNullOrEmpty(publicKeyResponse?.PublicKey))
            {
                throw new MelneviaException("keysExistPleaseRecoverWithMnemonic", translator);
            }

            // Generate new keys
            var (mnemonic, publicKey, privateKey) = CryptHelper.GenerateKeyPair(userId + "@chat-users.example");

            _userKeys = new PGP.Model.UserCryptData
            {
                Id = "user-crypt-data",
                PublicKey = publicKey,
                PrivateKey = privateKey,
                MnemonicPhrase = mnemonic
            };

            // Keys are stored locally before the public key is published, so a failed store
            // publishes nothing.
            var result = await _userStorage.Store(_userKeys);
            if (result.IsError())
            {
                throw new MelneviaException("failedToInitializeCryptography", translator);
            }

            var profileUpdateResult = await applicationRunner.RunAction<PGP.Client.PGPApp>(
                "UpdateUserProfile",
                new PGP.Model.UserCryptoProfileRequest { PublicKey = publicKey }) as PGP.Model.UserCryptoProfileResponse;

            // Only a notAuthenticated error aborts. Other errors or a null response leave the keys
            // stored locally but unpublished.
            if (profileUpdateResult?.IsError() == true && profileUpdateResult.Code == "notAuthenticated")
            {
                throw new MelneviaException("failedToInitializeCryptography", translator);
            }
        }
    }

    public async Task<PGP.Model.UserCryptData> Load()
    {
        return await _userStorage.Get<PGP.Model.UserCryptData>("user-crypt-data");
    }

    public async Task<T> Decrypt<T>(string input)
    {
        // After ClearUserKeys the record exists but PublicKey is null, so this check also catches
        // the signed-out state.
        if (_userKeys?.PublicKey == null)
        {
            throw new MelneviaException("failedToDecryptNoUserKeys", translator);
        }

        var output = await CryptHelper.Decrypt(_userKeys.PrivateKey, input);
        return SerializationHelper.Deserialize<T>(output);
    }

    public async Task<object> Decrypt(string input, Type type)
    {
        if (_userKeys?.PublicKey == null)
        {
            throw new MelneviaException("failedToDecryptNoUserKeys", translator);
        }

        var output = await CryptHelper.Decrypt(_userKeys.PrivateKey, input);
        return SerializationHelper.Deserialize(output, type);
    }

    public async Task<string> Encrypt<T>(T data, List<string> userIds)
    {
        var json = SerializationHelper.Serialize(data);
        return await Encrypt(userIds, json);
    }

    private async Task<string> Encrypt(
        List<string> recipients, string input
    )
    {
        // Signs with the current user's private key. The recipients here are armored public keys.
        return await CryptHelper.Encrypt(recipients, _userKeys.PrivateKey, input);
    }

    public async Task Init(IClient client)
    {
        var pgpApplication = await manager.GetApplication<PGP.Client.PGPApp>();
        if (pgpApplication == null)
        {
            throw new MelneviaException("failedToInitializeCryptographyNoApplication", translator);
        }
        pgpAppId = pgpApplication.Id;

        // The listener is attached before the initial check, so later sign-in changes are handled
        // as well.
        await ListenForUserChange(client);
        await EnableCryptIfUserSignedIn(client);
    }

    private async Task EnableCryptIfUserSignedIn(IClient client)
    {
        if (client.IsSignedIn)
        {
            await SetupCryptForMelneviaUser(sessionService.State().MelneviaUserId);
        }
        else
        {
            ClearUserKeys();
        }
    }

    public async Task ListenForUserChange(IClient client)
    {
        // Each call attaches another handler. A connected, signed-in status runs setup again; any
        // other status clears the keys.
        client.SignedInStatusChange += async (status) =>
        {
            if (status.IsConnected && client.IsSignedIn)
            {
                await SetupCryptForMelneviaUser(sessionService.State().MelneviaUserId);
            }
            else
            {
                ClearUserKeys();
            }
        };
    }

    private void ClearUserKeys()
    {
        _userKeys = new PGP.Model.UserCryptData();
    }

    public async Task<string> Encrypt<T>(T data)
    {
        // Encrypts only to the user's own public key, so the data can be read back only with the
        // same key pair.
        return await this.Encrypt(data, new List<string> { _userKeys.PublicKey });
    }

    public string PublicKey => _userKeys.PublicKey;

    /// <summary>
    /// Replaces the local keys with imported ones, but only if they agree with any key the server
    /// already has.
    /// </summary>
    public async Task ImportKeys(string privateKey, string publicKey, string mnemonicPhrase, IThinClientContext context)
    {
        var userId = sessionService.State().MelneviaUserId;

        // Verify if server already has a conflicting key
        var serverProfile = await context.RunAction(
            "PGP.Client.PGPApp",
            "GetUserPublicKey",
            new PGP.Model.UserPublicKeyRequest()) as PGP.Model.UserPublicKeyResponse;

        if (!string.IsNullOrEmpty(serverProfile?.PublicKey))
        {
            // Simple normalization check (ignore line endings and surrounding whitespace)
            var serverKeyNormalized = serverProfile.PublicKey.Replace("\r\n", "\n").Trim();
            // Keys that differ only in CRLF versus LF line endings or outer whitespace count as
            // equal.
            var importedKeyNormalized = publicKey.Replace("\r\n", "\n").Trim();

            if (serverKeyNormalized != importedKeyNormalized)
            {
                throw new MelneviaException("publicKeyMismatch", translator);
            }
        }

        _userKeys = new PGP.Model.UserCryptData
        {
            Id = "user-crypt-data",
            PublicKey = publicKey,
            PrivateKey = privateKey,
            MnemonicPhrase = mnemonicPhrase
        };

        var result = await _userStorage.Store(_userKeys);
        if (result.IsError())
        {
            throw new MelneviaException("failedToStoreKeys", translator);
        }

        // The key is published only when the server had none. A matching server key is left as it
        // is.
        if (string.IsNullOrEmpty(serverProfile?.PublicKey))
        {
            await context.RunAction(
                "PGP.Client.PGPApp",
                "UpdateUserProfile",
                new PGP.Model.UserCryptoProfileRequest { PublicKey = publicKey });
        }
    }
}
