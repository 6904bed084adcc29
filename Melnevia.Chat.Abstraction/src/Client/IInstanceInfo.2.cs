/*
 * Reports build information and whether this instance runs as a web server.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IInstanceInfo
{
    string GetBuildInfo();
    bool IsWebServer { get; }
}
