/*
 * Builds an application's absolute URL on a fixed base host, or its host-relative path; for
 * example, appId "chat" gives "/app/chat".
 */
namespace Melnevia.Chat.Client.Components.Logic;

public static class AppUrlHelper
{
    private const string AppBaseUrl = "https://app.chatportal.example";

    public static string GetAppUrl(string appId)
    {
        return $"{AppBaseUrl}/app/{appId}";
    }

    public static string GetAppPath(string appId)
    {
        return $"/app/{appId}";
    }
}
