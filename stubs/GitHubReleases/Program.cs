// Stand-in for GitHub's releases API (api.github.com), which can't be reached from here. It serves
// what the installer (019 InstallerApp) reads: GET /repos/{owner}/{repo}/releases, each release's
// tag_name, published_at and assets (name, url), and each asset's download at its url. Releases
// come from a folder on this machine laid out as Releases/{owner}/{repo}/{tag}/{asset files}; a
// repository it doesn't hold answers 404 as GitHub does. Settings from the command line:
// --Releases (folder, default "releases", relative to the working directory: the project folder
// under dotnet run) and --Port (default 5090, bound to 127.0.0.1 only; 0 takes a free one).
using System.Net;

namespace GitHubReleases;

public static class Program
{
    public static Task Main(string[] args) => CreateApp(args).RunAsync();

    public static WebApplication CreateApp(params string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, builder.Configuration.GetValue("Port", 5090)));
        var app = builder.Build();
        var root = Path.GetFullPath(app.Configuration["Releases"] ?? "releases");

        app.MapGet("/repos/{owner}/{repo}/releases", (string owner, string repo, HttpRequest request) =>
        {
            var folder = new DirectoryInfo(Path.Combine(root, owner, repo));
            if (!folder.Exists)
            {
                return Results.NotFound(new { message = "Not Found" });
            }

            return Results.Json(folder.GetDirectories().Select(tag => new
            {
                tag_name = tag.Name,
                published_at = tag.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                assets = tag.GetFiles().Select(file => new
                {
                    name = file.Name,
                    url = $"{request.Scheme}://{request.Host}/repos/{owner}/{repo}/releases/assets/{tag.Name}/{file.Name}",
                }),
            }));
        });

        app.MapGet("/repos/{owner}/{repo}/releases/assets/{tag}/{name}", (string owner, string repo, string tag, string name) =>
        {
            var file = Path.Combine(root, owner, repo, tag, name);
            return File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound(new { message = "Not Found" });
        });

        return app;
    }
}
