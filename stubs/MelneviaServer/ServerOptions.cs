// Settings of the server stand-in (section "Server" of appsettings.json or the command line).
namespace MelneviaServer;

public class ServerOptions
{
    public const string Section = "Server";

    /// <summary>
    /// Port of the MQTT broker, which listens on 127.0.0.1 only.
    /// </summary>
    public int Port { get; set; } = 1883;

    /// <summary>
    /// Folder the mails are written to, relative to the working directory unless rooted.
    /// </summary>
    public string Outbox { get; set; } = "outbox";

    /// <summary>
    /// Users created at start, so that someone can sign in.
    /// </summary>
    public List<SeedUser> Users { get; set; } = [];
}

/// <summary>
/// A user to create: its e-mail, display name and, if given, its fixed id (e.g. the one
/// InstallerServer:RootMelneviaId names).
/// </summary>
public class SeedUser
{
    public string? Id { get; set; }
    public string Email { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
