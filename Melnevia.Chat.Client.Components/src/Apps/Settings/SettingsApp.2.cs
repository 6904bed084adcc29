/*
 * Serves the settings screen's actions: loading and saving settings, reporting diagnostics,
 * logging out, and showing, importing or recreating the user's PGP key pair. OnInit registers each
 * handler with the payload types it takes and returns, and MelneviaMain and Logout both end in
 * GetSettings, so the screen gets back a fresh GetSettingsResponse. Key work goes through the
 * optional ICrypt and is done only when that object is a PgpCryptService. When the context is a
 * fat client, that service is initialised with the client before key data is loaded. Logout keeps
 * a fixed order: the session is cleared first, then the transport is disconnected.
 */
using Chat.Model;
using Microsoft.Extensions.DependencyInjection;
using PGP.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Controls.Resources;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Crypt;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class SettingsApp : BaseThinClientApp
{
    private readonly ITranslator<Translations> translations;
    private readonly Abstraction.Client.IInstanceInfo instanceInfo;
    private readonly IServiceProvider serviceProvider;

    readonly SettingsService? settingsService = null;
    private readonly ICrypt crypt = null;

    /// <summary>
    /// crypt is optional and stays null when not supplied. In that case, or when it is not a
    /// PgpCryptService, GetIdentity and RecreateKey throw a translated error and GetSettings
    /// reports no private key.
    /// </summary>
    public SettingsApp(
        SettingsService settingsService,
        ITranslator<Translations> translations,
        Abstraction.Client.IInstanceInfo instanceInfo,
        IServiceProvider serviceProvider,
        ICrypt? crypt = null
        )
        : base(translations)
    {
        this.translations = translations;
        this.instanceInfo = instanceInfo;
        this.serviceProvider = serviceProvider;
        this.crypt = crypt;
        this.settingsService = settingsService;
    }

    /// <summary>
    /// Cog icon drawn with currentColor, so it takes the colour of the surrounding text.
    /// </summary>
    public override string? SVGIcon => OIcon.SvgWithCurrentColor(StaticOIcons.cog, "currentColor");

    /// <summary>
    /// Three actions return GetSettingsResponse; MelneviaMain is registered first and only forwards
    /// to GetSettings.
    /// </summary>
    protected override Task OnInit()
    {
        AddAction<GetSettingsResponse>(MelneviaMain);
        AddAction<GetSettingsResponse>(GetSettings);
        AddAction<GetSettingsResponse>(Save);
        // In the two-type form the first type is the payload the handler receives and the second
        // is the one it returns, matching each handler's signature below.
        AddAction<ImportKeyRequest, ImportKeyResponse>(ImportKey);
        AddAction<ImportKeyRequest, MelneviaIdentityResponse>(RecreateKey);
        AddAction<GetSettingsResponse, GetSettingsResponse>(Logout);
        AddAction<GetSettingsResponse, DiagnosticsResponse>(Diagnostics);
        AddAction<GetSettingsResponse, ImportKeyRequest>(ShowImportKey);
        AddAction<GetSettingsResponse, MelneviaIdentityResponse>(GetIdentity);

        return Task.CompletedTask;
    }

    private async Task<GetSettingsResponse> MelneviaMain(IThinClientContext context)
    {
        return await GetSettings(context);
    }

    /// <summary>
    /// Needs a user and a PgpCryptService, otherwise it throws a translated error. In a fat-client
    /// context the service is first initialised with that client. Then the stored key data for the
    /// user id is loaded, and a missing public key becomes an empty string while a missing phrase
    /// stays null.
    /// </summary>
    public async Task<MelneviaIdentityResponse> GetIdentity(
        IThinClientContext arg,
        GetSettingsResponse getSettingsResponse)
    {
        IFatClientContext? fatContext = null;
        if (arg.User == null)
        {
            throw new Exception(translations.Format("userIsNotSet"));
        }

        if (crypt == null || crypt is not PgpCryptService)
            throw new Exception(translations.Format("cryptServiceIsNotAvailable"));

        var cryptService = this.crypt as PgpCryptService;
        if (cryptService != null && (fatContext = arg as IFatClientContext) != null)
        {
            await cryptService.Init(fatContext.Client);
        }

        var cryptData = await cryptService?.Load(arg.User.Id);

        return new MelneviaIdentityResponse
        {
            Id = arg.User.Id,
            Name = arg.User.DisplayName,
            PublicKey = cryptData?.PublicKey ?? string.Empty,
            MnemonicPhrase = cryptData?.MnemonicPhrase
        };
    }

    /// <summary>
    /// Clears the session before disconnecting the transport, then reloads the settings so the
    /// screen shows the logged-out state. The catch rethrows, so any failure reaches the caller
    /// unchanged and no settings are returned.
    /// </summary>
    public async Task<GetSettingsResponse> Logout(IThinClientContext context, GetSettingsResponse getSettingsResponse)
    {
        try
        {
            var scope = serviceProvider.CreateScope();

            System.Diagnostics.Debug.WriteLine("Logging out user and disconnecting transport...");

            await scope.ServiceProvider.GetRequiredService<ISessionService>().SetSession(null);
            System.Diagnostics.Debug.WriteLine("Session cleared, now disconnecting transport...");
            await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        }
        catch (Exception ex)
        {
            throw;
        }

        return await GetSettings(context);
    }

    /// <summary>
    /// Runs the same two logout steps, in the same order, for code outside an app action. It
    /// resolves the services from the scope the caller passes in and leaves that scope to the
    /// caller.
    /// </summary>
    public static async Task Logout(IServiceScope scope)
    {
        await scope.ServiceProvider.GetRequiredService<ISessionService>().SetSession(null);
        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
    }

    /// <summary>
    /// Starts from disconnected, empty defaults and fills in build info, user id, log path and
    /// executable path. It then describes local and device storage through their ToString. Services
    /// that are not registered give empty strings, since GetService returns null for them. Only a
    /// fat-client context can fill in connection state.
    /// </summary>
    public async Task<DiagnosticsResponse> Diagnostics(IThinClientContext context, GetSettingsResponse getSettingsResponse)
    {
        var result = new DiagnosticsResponse()
        {
            ClientIsConnected = false,
            ClientState = string.Empty,
            DeviceInfo = instanceInfo.GetBuildInfo(),
            MelneviaId = context.User?.Id,
            LogFilePath = LogFilePathHelper.GetLogFilePath(),
            ExeFilePath = Environment.ProcessPath ?? string.Empty
        };

        // The scope exists only to resolve the two storage services and is disposed as soon as
        // they have been described.
        using (var scope = serviceProvider.CreateScope())
        {
            var localStorageProvider = scope.ServiceProvider.GetService<ILocalClientStorageProvider>();
            var deviceStorage = scope.ServiceProvider.GetService<IDeviceStorage>();
            result.LocalStorageInfo = localStorageProvider?.ToString() ?? string.Empty;
            result.DeviceStorageInfo = deviceStorage?.ToString() ?? string.Empty;
        }

        if (context is IFatClientContext fatContext)
        {
            // Connected means the client reports it is signed in; a missing client reads as false
            // here.
            result.ClientIsConnected = fatContext?.Client?.IsSignedIn ?? false;
            result.ClientState = fatContext.Client.ToString();
        }

        return result;
    }

    /// <summary>
    /// Loads the stored settings, then checks for a private key only when there is a
    /// PgpCryptService and a known user. If initialising the service throws, the settings are
    /// returned at once with HasPrivateKey false. A failed load also leaves it false, so key
    /// problems never block the settings. Example: a new user with no key yet gets their settings
    /// back with HasPrivateKey false.
    /// </summary>
    private async Task<GetSettingsResponse> GetSettings(IThinClientContext arg)
    {
        var settings = new GetSettingsResponse();
        settings.Settings = await settingsService.Get(arg);
        settings.HasPrivateKey = false;

        if (crypt is PgpCryptService cryptService && arg.User != null)
        {
            if (arg is IFatClientContext fatContext)
            {
                try
                {
                    await cryptService.Init(fatContext.Client);
                }
                catch (Abstraction.Exceptions.MelneviaException ex)
                {
                    // Key may not exist yet, which is fine
                    return settings;
                }
                catch (Exception ex)
                {
                    // Unexpected error - don't fail settings load
                    return settings;
                }
            }

            try
            {
                var cryptData = await cryptService.Load(arg.User.Id);
                // True only for a private key string that is neither null nor empty.
                settings.HasPrivateKey = cryptData?.PrivateKey != null && !string.IsNullOrEmpty(cryptData.PrivateKey);
            }
            catch (Abstraction.Exceptions.MelneviaException ex)
            {
                // Key may not be loaded yet, which is fine
                settings.HasPrivateKey = false;
            }
            catch (Exception ex)
            {
                // Unexpected error - don't fail settings load
                settings.HasPrivateKey = false;
            }
        }

        return settings;
    }

    /// <summary>
    /// Stores the settings sent by the screen as they are; the current settings passed to the
    /// update lambda are not merged in.
    /// </summary>
    public async Task Save(IThinClientContext context, GetSettingsResponse resp)
    {
        await settingsService.Update(context, (settings) => resp.Settings);
    }

    private Task<ImportKeyRequest> ShowImportKey(IThinClientContext context, GetSettingsResponse request)
    {
        // Opens the import form with an empty phrase.
        return Task.FromResult(new ImportKeyRequest());
    }

    /// <summary>
    /// Checks the phrase in two steps, first that it is not blank and then that it is a valid
    /// mnemonic, before any key work. It then recovers the key pair for the user id with a fixed
    /// domain suffix added, and imports it. Every exception, a missing user included, becomes
    /// Success = false carrying the exception message, so this action reports failures instead of
    /// throwing.
    /// </summary>
    private async Task<ImportKeyResponse> ImportKey(IThinClientContext context, ImportKeyRequest request)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(request.MnemonicPhrase))
            {
                return new ImportKeyResponse { Success = false, Message = translations.Format("mnemonicPhraseRequired") };
            }

            if (!CryptHelper.IsValidMnemonic(request.MnemonicPhrase))
            {
                return new ImportKeyResponse { Success = false, Message = translations.Format("invalidMnemonicPhrase") };
            }

            if (context.User == null)
            {
                throw new Exception(translations.Format("userIsNotSet"));
            }

            var userId = context.User.Id + "@melnevia.example";
            // Key recovery runs on a thread-pool thread, off the calling context.
            var recovered = await Task.Run(() =>
            {
                var stopWatch = System.Diagnostics.Stopwatch.StartNew();
                var result = CryptHelper.RecoverKeyPair(request.MnemonicPhrase, userId);
                stopWatch.Stop();

                return result;
            });

            PgpCryptService cryptService = this.crypt as PgpCryptService;
            await cryptService.ImportKeys(recovered.PrivateKey, recovered.PublicKey, recovered.MnemonicPhrase, context);

            return new ImportKeyResponse
            {
                Success = true,
                Message = translations.Format("keyImportedSuccessfully"),
                PublicKey = recovered.PublicKey
            };
        }
        catch (Exception ex)
        {
            return new ImportKeyResponse { Success = false, Message = ex.Message };
        }
    }

    /// <summary>
    /// Unlike ImportKey, this throws a translated error when there is no user or no
    /// PgpCryptService. Otherwise the service creates new keys for the context, and the response
    /// carries the new public key and mnemonic phrase.
    /// </summary>
    private async Task<MelneviaIdentityResponse> RecreateKey(IThinClientContext context, ImportKeyRequest _)
    {
        if (context.User == null)
        {
            throw new Exception(translations.Format("userIsNotSet"));
        }

        if (this.crypt is not PgpCryptService cryptService)
        {
            throw new Exception(translations.Format("cryptServiceIsNotAvailable"));
        }

        var cryptData = await cryptService.RecreateKeys(context);

        return new MelneviaIdentityResponse
        {
            Id = context.User.Id,
            Name = context.User.DisplayName ?? string.Empty,
            PublicKey = cryptData.PublicKey,
            MnemonicPhrase = cryptData.MnemonicPhrase
        };
    }
}
