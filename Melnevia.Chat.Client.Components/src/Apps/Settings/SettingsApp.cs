/*
 * Thin-client app behind the settings screen. OnInit registers its handlers as named actions, and
 * each handler takes a context plus an incoming payload and returns the next payload to show.
 * Settings are read and written through SettingsService. Key work goes through the optional
 * ICrypt, which is only used when it is a PgpCryptService. Handlers that touch the key store first
 * initialise that service with the connected client when the context is a fat client, then load or
 * change the user's keys. Logout clears the session and disconnects, then returns freshly read
 * settings.
 */
using Microsoft.Extensions.DependencyInjection;
using PGP.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Controls.Resources;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Crypt;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class SettingsApp : BaseThinClientApp, ISettingsApp
{
    private readonly SettingsService settingsService;
    private readonly ITranslator<TransC> translations;
    private readonly ICrypt crypt;
    private readonly IInstanceInfo instanceInfo;
    private readonly IServiceProvider serviceProvider;

    /// <summary>
    /// crypt is optional and may be null; GetSettings, GetIdentity and RecreateKey check for a
    /// PgpCryptService before using it.
    /// </summary>
    public SettingsApp(SettingsService settingsService,
        ITranslator<TransC> translations,
        IInstanceInfo instanceInfo,
        IServiceProvider serviceProvider,
        ICrypt? crypt = null)
        : base(translations)
    {
        this.translations = translations;
        this.instanceInfo = instanceInfo;
        this.serviceProvider = serviceProvider;
        this.crypt = crypt;

        this.settingsService = settingsService;
    }

    public override string SVGIcon => OIcon.SvgWithCurrentColor(StaticOIcons.cog);

    /// <summary>
    /// Registers the handlers as actions, including the UI ones that only open a form or load data
    /// for display.
    /// </summary>
    protected override Task OnInit()
    {
        // MelneviaMain is the entry action and returns the same result as GetSettings.
        AddAction<GetSettingsResponse>(MelneviaMain);
        AddAction<GetSettingsResponse>(this.GetSettings);
        AddAction<GetSettingsResponse>(this.Save);
        AddAction<ImportKeyRequest, ImportKeyResponse>(this.ImportKey);
        AddAction<ImportKeyRequest, MelneviaIdentityResponse>(this.RecreateKey);

        AddAction<GetSettingsResponse, GetSettingsResponse>(this.Logout);
        AddAction<GetSettingsResponse, DiagnosticsResponse>(this.Diagnostics);

        // UI Actions
        AddAction<GetSettingsResponse, ImportKeyRequest>(this.ShowImportKey);

        // UI
        AddAction<GetSettingsResponse, MelneviaIdentityResponse>(this.GetIdentity);

        return Task.CompletedTask;
    }

    private async Task<GetSettingsResponse> MelneviaMain(IThinClientContext context)
    {
        return await this.GetSettings(context);
    }

    /// <summary>
    /// Throws when there is no user or no PGP crypt service; otherwise it loads the user's stored
    /// key data and returns an empty PublicKey and a null MnemonicPhrase when nothing is stored.
    /// </summary>
    public async Task<MelneviaIdentityResponse> GetIdentity(IThinClientContext arg, GetSettingsResponse getSettingsResponse)
    {

        if (arg.User == null)
        {
            throw new Exception(translations.Format("userIsNotSet"));
        }

        if (crypt is null || !(crypt is PgpCryptService))
        {
            throw new Exception(translations.Format("cryptServiceIsNotAvailable"));
        }

        var cryptService = crypt as PgpCryptService;

        // Fat-client contexts initialise the crypt service with their client before loading; other
        // contexts load without it.
        if (cryptService is not null)
        {
            var client = arg as IFatClientContext;
            if (client is not null)
            {
                await cryptService.Init(client.Client);
            }
        }

        // It will not work on server side without initialization
        UserCryptData? data = await cryptService?.Load(arg.User.Id);

        return new MelneviaIdentityResponse
        {
            Id = arg.User.Id,
            Name = arg.User.DisplayName,
            PublicKey = data?.PublicKey ?? string.Empty,
            MnemonicPhrase = data?.MnemonicPhrase
        };
    }

    /// <summary>
    /// Clears the session and disconnects the transport in a new scope, then rereads settings so
    /// the screen shows the state after logout; failures propagate to the caller.
    /// </summary>
    public async Task<GetSettingsResponse> Logout(IThinClientContext context, GetSettingsResponse getSettingsResponse)
    {
        try
        {
            var scope = this.serviceProvider.CreateScope();
            await scope.ServiceProvider.GetRequiredService<ISessionService>().SetSession(null);
            await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        }
        catch (Exception)
        {
            throw;
        }

        return await this.GetSettings(context);
    }

    // The equivalent of the above, only with server side
    public static async Task Logout(IServiceScope scope)
    {
        // Works in the caller's scope, so the scope's lifetime stays with the caller; nothing is
        // returned.
        await scope.ServiceProvider.GetRequiredService<ISessionService>().SetSession(null);
        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
    }

    /// <summary>
    /// Starts with disconnected and empty-state defaults, then fills storage details from scoped
    /// services and connection state from a fat client; MelneviaId is null when the context has no
    /// user.
    /// </summary>
    public async Task<DiagnosticsResponse> Diagnostics(IThinClientContext context, GetSettingsResponse getSettingsResponse)
    {
        DiagnosticsResponse diagResp = new DiagnosticsResponse
        {
            ClientIsConnected = false,
            ClientState = string.Empty,
            DeviceInfo = this.instanceInfo.GetBuildInfo(),
            MelneviaId = context.User?.Id,
            LogFilePath = LogFilePathHelper.GetLogFilePath(),
            ExeFilePath = Environment.ProcessPath ?? string.Empty
        };

        // Storage services are optional here: a missing service leaves its field as an empty
        // string, and only their ToString text outlives the scope.
        using (var scope = serviceProvider.CreateScope())
        {
            var localClient = scope.ServiceProvider.GetService<ILocalClientStorageProvider>();
            var deviceClient = scope.ServiceProvider.GetService<IDeviceStorage>();

            diagResp.LocalStorageInfo = localClient?.ToString() ?? string.Empty;
            diagResp.DeviceStorageInfo = deviceClient?.ToString() ?? string.Empty;

        }

        var fatClient = context as IFatClientContext;

        // Only fat-client contexts have a Client, so thin contexts keep ClientIsConnected false
        // and ClientState empty.
        if (fatClient is not null)
        {
            diagResp.ClientIsConnected = fatClient?.Client?.IsSignedIn ?? false;
            diagResp.ClientState = fatClient.Client.ToString();
        }

        return diagResp;
    }

    /// <summary>
    /// HasPrivateKey starts false and turns true only when the PGP service loads data with a
    /// non-empty private key for the current user.
    /// </summary>
    private async Task<GetSettingsResponse> GetSettings(IThinClientContext arg)
    {
        GetSettingsResponse settings = new GetSettingsResponse
        {
            Settings = await this.settingsService.Get(arg)
        };

        settings.HasPrivateKey = false;

        if (this.crypt != null)
        {
            var cryptService = this.crypt as PgpCryptService;
            if (cryptService is not null && arg.User is not null)
            {

                var client = arg as IFatClientContext;
                // If initialisation fails, the method returns early with the settings read so far
                // and HasPrivateKey false, so the screen still opens when the server cannot be
                // reached.
                if (client is not null)
                {
                    try
                    {
                        await cryptService.Init(client.Client);
                    }
                    catch (MelneviaException)
                    {
                        // Failed communication with server
                        return settings;
                    }
                    catch (Exception)
                    {
                        // Failed communication with server
                        return settings;
                    }
                }

                // Load errors are swallowed; for example, data that is null or has an empty
                // PrivateKey gives false, as does any exception.
                try
                {
                    UserCryptData? data = await cryptService.Load(arg.User.Id);
                    settings.HasPrivateKey = !string.IsNullOrEmpty(data?.PrivateKey);
                }
                catch (MelneviaException)
                {
                    settings.HasPrivateKey = false;
                }
                catch (Exception)
                {
                    settings.HasPrivateKey = false;
                }
            }
        }

        return settings;
    }

    /// <summary>
    /// The update delegate ignores the current stored value and replaces it wholesale with the
    /// settings sent by the client.
    /// </summary>
    public async Task Save(IThinClientContext context, GetSettingsResponse resp)
    {
        await this.settingsService.Update(context, (settings) =>
        {
            return resp.Settings;
        });
    }

    /// <summary>
    /// Returns a blank request so the import form opens with an empty phrase.
    /// </summary>
    public Task<ImportKeyRequest> ShowImportKey(IThinClientContext context, GetSettingsResponse a)
    {
        return Task.FromResult<ImportKeyRequest>(new ImportKeyRequest());
    }

    /// <summary>
    /// Failures come back as Success false with a message rather than as an exception; this covers
    /// blank or invalid phrases and any exception, including a missing user.
    /// </summary>
    private async Task<ImportKeyResponse> ImportKey(IThinClientContext context, ImportKeyRequest request)
    {
        try
        {
            // Validate input
            if (string.IsNullOrWhiteSpace(request.MnemonicPhrase))
            {
                return new ImportKeyResponse
                {
                    Success = false,
                    Message = translations.Format("mnemonicPhraseRequired")
                };
            }

            // Validate the phrase format first
            if (!CryptHelper.IsValidMnemonic(request.MnemonicPhrase))
            {
                return new ImportKeyResponse
                {
                    Success = false,
                    Message = translations.Format("invalidMnemonicPhrase")
                };
            }

            // Recover the keys from the mnemonic phrase
            if (context.User == null)
            {
                throw new Exception(translations.Format("userIsNotSet"));
            }

            // The user ID plus a fixed domain suffix forms the email passed to key recovery.
            var userEmail = context.User.Id + "@chat.example";
            // Key recovery runs on the thread pool, off the calling thread.
            var recovered = await Task.Run(() =>
                {
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    var results = CryptHelper.RecoverKeyPair(request.MnemonicPhrase, userEmail);
                    sw.Stop();
                    return results;
                }
            );

            // Import the recovered keys
            await (crypt as PgpCryptService).ImportKeys(recovered.Item3, recovered.Item2, recovered.Item1, context);

            // Item2 of the recovered tuple, also the second argument passed to ImportKeys, is
            // returned as PublicKey.
            return new ImportKeyResponse
            {
                Success = true,
                Message = translations.Format("keyImportedSuccessfully"),
                PublicKey = recovered.Item2 // For verification purposes
            };
        }
        catch (Exception ex)
        {
            return new ImportKeyResponse
            {
                Success = false,
                Message = ex.Message
            };
        }
    }

    /// <summary>
    /// Unlike ImportKey, a missing user or crypt service throws. Otherwise the service creates new
    /// keys, and the new public key and mnemonic phrase are returned, with a null display name
    /// turned into an empty string.
    /// </summary>
    private async Task<MelneviaIdentityResponse> RecreateKey(IThinClientContext context, ImportKeyRequest a)
    {
        if (context.User == null)
        {
            throw new Exception(translations.Format("userIsNotSet"));
        }
        var cryptService = crypt as PgpCryptService;
        if (cryptService == null)
        {
            throw new Exception(translations.Format("cryptServiceIsNotAvailable"));
        }

        var result = await cryptService.RecreateKeys(context);

        return new MelneviaIdentityResponse
        {
            Id = context.User.Id,
            Name = context.User.DisplayName ?? string.Empty,
            PublicKey = result.PublicKey,
            MnemonicPhrase = result.MnemonicPhrase
        };
    }

}
