using Bunit;
using Contacts.Client.Common;
using Contacts.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Applications;
using Melnevia.Chat.Client.Components;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Shared;
using Melnevia.Chat.Id;
using Melnevia.Chat.Transport;
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Tests;

public class ShellTests
{
    static ShellTests() => IdFactory.Init();

    [Fact]
    public async Task MainOnTheStartPageShowsTheLauncherWithTheInstalledApps()
    {
        await using var ctx = new BunitContext();
        ClientRegistrations(ctx.Services);

        var cut = ctx.Render<Main>();

        // The launcher lists the apps that open on their own: not utilities, with MelneviaMain or
        // an action that takes no argument.
        var apps = ctx.Services.GetRequiredService<IApplicationManager>().GetApplications().Select(a => a.Value)
            .Where(a => !a.IsUtility && a.GetActions().Any(x => x.Name == "MelneviaMain" || x.Arguments.Count == 0))
            .ToList();
        Assert.Equal(["SettingsApp", "LinkApp", "OrganizationApp", "ProfileApp", "App", "SdkApp"], apps.Select(a => a.GetType().Name));
        cut.WaitForAssertion(() => Assert.Equal(apps.Select(a => a.Translator[a.Name]),
            cut.FindAll("#melneviaDesktopMenu .dropdown-item").Select(e => e.TextContent)));
        Assert.Contains("Settings App", cut.Markup);
    }

    /// <summary>
    /// What the client program registers before its UI renders, the device's own services aside;
    /// the transport points at a local port where no broker listens.
    /// </summary>
    internal static void ClientRegistrations(BunitServiceProvider services)
    {
        // As the client program's container, which lets the singleton AutoStart take scoped services.
        services.Options = new ServiceProviderOptions { ValidateScopes = false };
        services.MelneviaInitilize();
        services.AddSingleton<IInstanceInfo, Desktop>();
        services.AddSingleton<IDeviceStorage, MemoryStorage>();
        services.AddMelneviaMobileClient();
        services.AddFatClientApps<NoContacts>();
        services.AddMqClient();
        services.ConfigureDefaultMqClient("w-", "127.0.0.1", 1, false);
        services.ConfigureAutostart([]);
    }

    /// <summary>The desktop, as the client program's device info tells it.</summary>
    private class Desktop : IInstanceInfo
    {
        public string GetBuildInfo() => "test";
        public bool IsDebug => false;
        public bool IsLinux => true;
        public bool IsDesktop => true;
        public bool IsWebServer => false;
    }

    private class MemoryStorage : IDeviceStorage
    {
        private readonly Dictionary<string, IEntity> items = [];
        public Task Save(IEntity entity) { items[entity.Id ?? ""] = entity; return Task.CompletedTask; }
        public Task<T> Load<T>(string id) where T : class, IEntity => Task.FromResult((items.GetValueOrDefault(id) as T)!);
        public Task Remove<T>(string id) where T : class, IEntity { items.Remove(id); return Task.CompletedTask; }
    }

    private class NoContacts : IContactsProvider
    {
        public Task<List<Contact>?> GetAllContacts() => Task.FromResult<List<Contact>?>([]);
        public Task<bool> IsReadingAllowed() => Task.FromResult(false);
        public Task<bool> Request() => Task.FromResult(false);
    }
}
