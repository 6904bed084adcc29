/*
 * Registers the chat client app, the two fat controls bound to ChatApp, and a scoped Interop that
 * ChatHistory uses for scrolling.
 */
using Chat.Client;
using Chat.GUI.JS;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;

namespace Chat.GUI;

public static class IoC
{
    public static void AddChat(this IServiceCollection services)
    {
        services.AddChatClientApp();
        services.AddFatControl<ChatMainResponseUserControl, ChatApp>();
        services.AddFatControl<BaloonUserControl, ChatApp>();
        // Scoped, so each DI scope gets its own Interop instance.
        services.AddScoped<Interop>();
    }
}
