using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

/// <summary>
/// ClientState and DeviceStorageInfo have no default, so they stay null unless Diagnostics fills
/// them.
/// </summary>
public class DiagnosticsResponse : BasePayload
{
    public bool ClientIsConnected { get; set; }
    public string ClientState { get; set; }
    public string DeviceInfo { get; set; } = string.Empty;
    public string LocalStorageInfo { get; set; } = string.Empty;
    public string DeviceStorageInfo { get; internal set; }
    public string LogFilePath { get; set; } = string.Empty;
    public string MelneviaId { get; set; } = string.Empty;
    public string ExeFilePath { get; set; } = string.Empty;
}
