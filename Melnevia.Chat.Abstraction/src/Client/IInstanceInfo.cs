/*
 * Reports build information and flags describing how and where the running instance is hosted.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IInstanceInfo
{
    string GetBuildInfo();
    bool IsDebug { get; }
    bool IsLinux { get; }
    bool IsDesktop { get; }
    bool IsWebServer { get; }
}
