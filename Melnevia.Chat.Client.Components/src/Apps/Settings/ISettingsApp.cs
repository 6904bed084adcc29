using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

/// <summary>
/// The settings actions that the settings screen runs by name.
/// </summary>
public interface ISettingsApp
{
    Task Save(IThinClientContext context, GetSettingsResponse resp);
    Task<MelneviaIdentityResponse> GetIdentity(IThinClientContext arg, GetSettingsResponse getSettingsResponse);
    Task<ImportKeyRequest> ShowImportKey(IThinClientContext context, GetSettingsResponse a);
    Task<DiagnosticsResponse> Diagnostics(IThinClientContext context, GetSettingsResponse getSettingsResponse);
}
