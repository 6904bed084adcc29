#region Using Directives

using Diagnostics;
using Microsoft.Maui.Devices;
using Melnevia.Chat.Abstraction.Client;

#endregion Using Directives

namespace Melnevia.Chat.Client.Logic;

public class MauiDeviceInfo : IInstanceInfo
{
    public bool IsWebServer => false;
    public string GetBuildInfo()
    {
        string flags = "";
#if DEBUG
        flags += ",DEBUG";
#endif
#if ANDROID
        flags += ",ANDROID";
#endif
#if IOS
        flags += ",IOS";
#endif
#if WINDOWS
        flags += ",WINDOWS";
#endif
        return "Build: 1.0.3476" + Environment.NewLine +
            $"Flags: {flags}" + Environment.NewLine +
            $"Hostname: {Environment.MachineName}" + Environment.NewLine;
    }
}
