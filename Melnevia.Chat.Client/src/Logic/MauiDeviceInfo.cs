/*
 * Describes the running instance as a Windows desktop build; IsDesktop is always true, the other
 * flags stay false, and GetBuildInfo returns build, flags and hostname lines.
 */
using Microsoft.Maui.Storage;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;

public class MauiDeviceInfo : IInstanceInfo
{
    public bool IsLinux { get; }

    public bool IsWebServer { get; }

    public bool IsDebug { get; }

    public bool IsDesktop { get => true; }

    public string GetBuildInfo()
    {
        var extra = "";
        extra += ",WINDOWS";
        // Trimming the leading comma turns ",WINDOWS" into "WINDOWS".
        extra = extra.TrimStart(',');
        return $"Build: 1.0.3569{Environment.NewLine}" +
            $"Flags: {extra}{Environment.NewLine}" +
            $"Hostname: {Environment.MachineName}{Environment.NewLine}";
    }
}
