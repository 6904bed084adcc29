using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Chat.Client;

public static class ChatAppIoCHelper
{
    /// <summary>
    /// Registers the chat app and the organization app together with their translations, returning
    /// the same collection for chaining.
    /// </summary>
    public static IServiceCollection AddChatClientApp(this IServiceCollection services)
    {
        services.AddApplication<ChatApp>();
        services.AddApplication<OrganizationApp>();
        services.AddTranslations<ClientResources>();
        return services;
    }
}
