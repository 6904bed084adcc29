/*
 * Holds the signed-in user's PGP keys in memory and uses them through CryptHelper to encrypt and
 * decrypt serialized objects. Init must run first: it sets the flag that the encrypt, decrypt and
 * storage paths check, resolves the PGP application whose Id scopes device storage, and subscribes
 * once to sign-in changes. On sign-in the keys are loaded from storage. When none are stored and
 * none are published, they are generated, stored and then published. On sign-out they are replaced
 * by an empty UserCryptData. RecreateKeys and ImportKeys replace the key set on request, storing
 * it before publishing.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;

using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Base.I18N;

using PGP.Model;
using PGP.Client;


namespace Melnevia.Chat.Crypt
{
    public class PgpCryptService : ICrypt
    {

        private readonly ILocalClientStorageProvider deviceStorageProvider;
        private readonly ISessionService sessionService;
        private readonly IApplicationManager manager;

        private readonly IApplicationRunner applicationRunner;
        private ITranslator translator;
        private UserCryptData? _userKeys;
        private bool Initialized = false;

        /// <summary>
        /// Id of the PGP application, used together with the user Id to pick device storage; it
        /// stays empty until Init resolves it.
        /// </summary>
        private string pgpAppId = string.Empty;
        private bool listening;
        public PgpCryptService(ILocalClientStorageProvider deviceStorageProvider, ISessionService sessionService, IApplicationManager manager, IApplicationRunner applicationRunner)
        {
            this.deviceStorageProvider = deviceStorageProvider;
            this.sessionService = sessionService;
            this.manager = manager;
            this.applicationRunner = applicationRunner;
            translator = new StaticTranslator(I18N.CryptI18N);
            ClearUserKeys();
        }

        

        /// <summary>
        /// A null userId only clears the keys. When nothing is stored but a key is already
        /// published, this device lacks that key's private half, so setup stops and asks for
        /// mnemonic recovery rather than generating a second pair. New keys take userId plus a
        /// fixed domain as their PGP user ID. After publishing, only a notAuthenticated error
        /// throws; other error responses leave the new keys stored and in use.
        /// </summary>
        private async Task SetupCryptForMelneviaUser(string userId)
        {
            if (userId == null)
            {
                ClearUserKeys();
                return;
            }

            _userKeys = await Load(userId);





            if (_userKeys == null)
            {
                //check if user has published his public key
                var userProfileResponse = await applicationRunner.RunAction<PGP.Client.PGPApp>("GetUserPublicKey", new UserPublicKeyRequest());
                // Without a successful response the service cannot tell whether a key is already
                // published, so it aborts.
                if (userProfileResponse is not UserPublicKeyResponse publicKeyResponse || publicKeyResponse.IsError())
                {
                    throw new MelneviaException("failedToInitializeCryptography", translator);
                }
                
                

                if (!string.IsNullOrEmpty(publicKeyResponse.PublicKey))
                {
                    throw new MelneviaException("keysExistPleaseRecoverWithMnemonic", translator);
                }

                (string MnemonicPhrase, string PublicKey, string PrivateKey) keys = CryptHelper.GenerateKeyPair(userId + "@chat.example");
                _userKeys = new UserCryptData
                {
                    PublicKey = keys.PublicKey,
                    PrivateKey = keys.PrivateKey,
                    MnemonicPhrase = keys.MnemonicPhrase,
                    Id = "user-crypt-data"
                };

                // Keys are stored locally before the public key is published. Any store error
                // aborts, so no key is published that the device does not keep.
                var storeResult = await GetStorage(userId).Store(_userKeys);

                if (storeResult.IsError())
                {
                    throw new MelneviaException("failedToInitializeCryptography", translator);
                }

                var up = await applicationRunner.RunAction<PGP.Client.PGPApp>("UpdateUserProfile", new UserCryptoProfileRequest
                {
                    PublicKey = keys.PublicKey,
                }
                        ) as UserCryptoProfileResponse;
                if (up != null && up.IsError() && up.Code == "notAuthenticated")
                {
                    throw new MelneviaException("failedToInitializeCryptography", translator);
                }
            }
        }

        /// <summary>
        /// Reads the key set stored under the fixed "user-crypt-data" Id; it throws notInitialized
        /// before Init, through GetStorage.
        /// </summary>
        public async Task<UserCryptData?> Load(string userId)
        {
            return await GetStorage(userId).Get<UserCryptData>("user-crypt-data");
        }

        /// <summary>
        /// Decrypts with the current private key and deserializes the resulting UTF-8 text into T.
        /// The null check on PublicKey is what rejects a key set that is not loaded.
        /// </summary>
        public async Task<T> Decrypt<T>(string input)
        {
            if (!Initialized)
                throw new MelneviaException("notInitialized", translator);

            if (_userKeys?.PublicKey == null)
                throw new MelneviaException("failedToDecryptNoUserKeys", translator);

            var s = await CryptHelper.Decrypt(_userKeys.PrivateKey, input);

            return SerializationHelper.Deserialize<T>(s);
        }

        /// <summary>
        /// Same as Decrypt&lt;T&gt;, with the target type given at run time.
        /// </summary>
        public async Task<object> Decrypt(string input, Type type)
        {
            if (!Initialized)
                throw new MelneviaException("notInitialized", translator);

            if (_userKeys?.PublicKey == null)
                throw new MelneviaException("failedToDecryptNoUserKeys", translator);

            var s = await CryptHelper.Decrypt(_userKeys.PrivateKey, input);

            return SerializationHelper.Deserialize(s, type);
        }

        /// <summary>
        /// Each entry of userIds is passed on to CryptHelper, which reads it as an armored public
        /// key; the result is signed with the current private key.
        /// </summary>
        public async Task<string> Encrypt<T>(T data, List<string> userIds)
        {
            if (!Initialized)
                throw new MelneviaException("notInitialized", translator);


            var result = SerializationHelper.Serialize(data);

            return await Encrypt(userIds, result);

        }

        private async Task<string> Encrypt(List<string> recipients, string input)
        {
            return await CryptHelper.Encrypt(recipients,_userKeys.PrivateKey, input);
        }

        /// <summary>
        /// Each call re-reads the application Id and repeats the sign-in check on the given client,
        /// so keys are loaded even when the sign-in happened before the subscription.
        /// </summary>
        public async Task Init(IClient client)
        {
            Initialized = true;

            var app = await manager.GetApplication<PGPApp>();
            if (app == null)
                throw new MelneviaException("failedToInitializeCryptographyNoApplication", translator);

            pgpAppId = app.Id;

            // Init runs again on each Settings open, with that page's client, and every client hears
            // each sign-in: the first client given is listened to, once.
            if (!listening)
            {
                listening = true;
                await ListenForUserChange(client);
            }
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



        /// <summary>
        /// Any status other than connected and signed in clears the keys at once; the handler
        /// itself completes immediately.
        /// </summary>
        public async Task ListenForUserChange(IClient client)
        {
            client.SignedInStatusChange += status =>
            {
                if (status.IsConnected && client.IsSignedIn)
                {
                    // A sign-in is raised while the transport hands on its response, and it hands
                    // on nothing else meanwhile: the setup's own requests are answered only after
                    // this handler returns, so the setup runs on a task of its own.
                    _ = Task.Run(() => SetupCryptForMelneviaUser(sessionService.State().MelneviaUserId));
                }
                else
                {
                    ClearUserKeys();
                }
                return Task.CompletedTask;
            };
        }



        /// <summary>
        /// Keys are cleared by an empty UserCryptData rather than null, so PublicKey and the guards
        /// read its fields instead of dereferencing null.
        /// </summary>
        private void ClearUserKeys()
        {
            _userKeys = new UserCryptData();
        }

        /// <summary>
        /// Storage is scoped by user Id and PGP application Id, so pgpAppId must already be set by
        /// Init.
        /// </summary>
        private IUserStorage GetStorage(string userId)
        {
            if (!Initialized)
                throw new MelneviaException("notInitialized", translator);

            
            return deviceStorageProvider.GetStorage(userId, pgpAppId);
        }

        //this func is for data that will come back to user
        public async Task<string> Encrypt<T>(T data)
        {

            return await Encrypt(data, [_userKeys.PublicKey]);
        }

        public string PublicKey => _userKeys.PublicKey;

        /// <summary>
        /// Generates a fresh pair for the context's user, stores it, then publishes it with
        /// RecreateUserProfile; an error response throws with the server's code. The in-memory keys
        /// change only after both steps succeed, but a failed publish comes after the new keys are
        /// already stored.
        /// </summary>
        public async Task<UserCryptData> RecreateKeys(IThinClientContext context)
        {
            if (context.User?.Id == null)
                throw new MelneviaException("userIsNotSet", translator);


            string userId = context.User.Id;

            var keys = CryptHelper.GenerateKeyPair(userId + "@chat.example");
            var cryptData = new UserCryptData
            {
                PublicKey = keys.PublicKey,
                PrivateKey = keys.PrivateKey,
                MnemonicPhrase = keys.MnemonicPhrase,
                Id = "user-crypt-data",
            };

            if ((await GetStorage(userId).Store(cryptData)).IsError())
                throw new MelneviaException("failedToStoreKeys", translator);

            var up = await context.RunAction("PGP.Client.PGPApp","RecreateUserProfile", new UserCryptoProfileRequest
            {
                PublicKey = cryptData.PublicKey
            }) as UserCryptoProfileResponse;

            if (up != null && up.IsError())
                throw new MelneviaException(up.Code, translator);

            _userKeys = cryptData;

            return cryptData;
        }

        /// <summary>
        /// Imports a key set for the session's user, who can differ from the context's user. If the
        /// server has a published key, the imported key must have the same fingerprint; if it has
        /// none, the imported key is published after storing. _userKeys is replaced before the
        /// store, so it holds the imported keys even when storing throws failedToStoreKeys.
        /// </summary>
        public async Task ImportKeys(string privateKey, string publicKey, string mnemonicPhrase, IThinClientContext context)
        {
            string userId = sessionService.State().MelneviaUserId;

            var payload = await context.RunAction("PGP.Client.PGPApp", "GetUserPublicKey", new UserPublicKeyRequest());
            UserPublicKeyResponse? serverProfile = payload as UserPublicKeyResponse;

            if (!string.IsNullOrEmpty(serverProfile?.PublicKey))
            {
                // The armored text of the same key differs in its certification's time, so the keys'
                // fingerprints are compared.
                if (!CryptHelper.Fingerprint(serverProfile.PublicKey).SequenceEqual(CryptHelper.Fingerprint(publicKey)))
                {
                    throw new MelneviaException("publicKeyMismatch", translator);
                }
            }


            _userKeys = new()
            {
                PublicKey = publicKey,
                PrivateKey = privateKey,
                MnemonicPhrase = mnemonicPhrase,
                Id = "user-crypt-data",
            };

            var storageResult = await GetStorage(userId).Store(_userKeys);

            if (storageResult.IsError())
                throw new MelneviaException("failedToStoreKeys", translator);

            if (string.IsNullOrEmpty(serverProfile?.PublicKey))
            {
                await context.RunAction("PGP.Client.PGPApp", "UpdateUserProfile", new UserCryptoProfileRequest
                {
                    PublicKey = publicKey
                });
            }
        }
    }
}
