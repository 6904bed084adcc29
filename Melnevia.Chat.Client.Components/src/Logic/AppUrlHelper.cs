/*
 * Builds links for an app id, either as an absolute URL on a fixed host or as a host-relative
 * path.
 */
namespace Melnevia.Chat.Client.Components.Logic;

public static class AppUrlHelper
{
    private const string AppBaseUrl = "https://app.messenger.example";

    public static string GetAppUrl(string appId)
    {
        return $"{AppBaseUrl}/app/{appId}";
    }

    public static string GetAppPath(string appId)
    {
        return $"/app/{appId}";
    }
}
