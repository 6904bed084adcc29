/*
 * Holds the mobile app build number as a compile-time string constant.
 */
namespace Melnevia.Chat.Client;

public static class BuildDescription {
    public const string MobileAppBuild = "1.0.3476";
}
