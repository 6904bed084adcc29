using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Transport.Mqtt;

namespace Melnevia.Chat.Transport;

public static class IoC
{
    /// <summary>
    /// One MQTT connection serves the whole process; ConfigureDefaultMqClient gives its broker.
    /// </summary>
    public static IServiceCollection AddMqClient(this IServiceCollection services)
    {
        services.AddSingleton<IClientTransport, MqClientTransport>();
        return services;
    }

    /// <summary>
    /// Client ids start with prefix; the broker is url:port, over a WebSocket at /ws or over TCP.
    /// </summary>
    public static IServiceCollection ConfigureDefaultMqClient(this IServiceCollection services, string prefix, string url,
        int port, bool useWebSocket)
    {
        services.Configure<ClientConfig>(config =>
        {
            config.Prefix = prefix;
            config.Server = url;
            config.Port = port;
            config.WebSocket = useWebSocket;
        });
        return services;
    }
}
