/*
 * Registers the SDK services first, then ProjectsListControl as the control for SdkApp.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using SDK.Client;

namespace SDK.GUI;

public static class IoC
{
    public static void AddSDKWithGUI(this IServiceCollection services)
    {
        services.AddSDK();
        services.AddControl<ProjectsListControl,SdkApp>();
    }
}
