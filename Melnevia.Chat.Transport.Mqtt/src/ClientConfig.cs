namespace Melnevia.Chat.Transport.Mqtt;

/// <summary>
/// Broker settings of an MQTT connection, bound through IOptions.
/// </summary>
public class ClientConfig
{
    /// <summary>
    /// Start of the client id; a new id follows it on every connection, e.g. "w-".
    /// </summary>
    public string Prefix { get; set; } = string.Empty;

    public string Server { get; set; } = string.Empty;

    public int Port { get; set; }

    /// <summary>
    /// Connect over a WebSocket at /ws instead of TCP.
    /// </summary>
    public bool WebSocket { get; set; }

    /// <summary>
    /// wss instead of ws on the WebSocket path, TLS on the TCP path.
    /// </summary>
    public bool Tls { get; set; }

    /// <summary>
    /// Credentials are sent only when a username is set.
    /// </summary>
    public string? Username { get; set; }

    public string? Password { get; set; }
}
