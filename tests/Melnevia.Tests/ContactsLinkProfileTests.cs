/*
 * Tests the Link, Profile and Contacts apps by resolving each from a service collection,
 * initialising it through the App helper and running its actions against in-memory fakes.
 * FakeClient answers every request through a supplied function and records what it was sent.
 * FatContext gives an app that client, optional device and application stores, and a callback that
 * stands in for other apps' actions. The GUI tests find the single IControlDefinition that shows
 * the returned payload's type, render its control through bUnit's DynamicComponent with Payload,
 * App and sometimes Ctx parameters, and check the markup.
 */
using Bunit;
using Contacts.Client;
using Contacts.Client.Common;
using Contacts.Client.Payloads;
using Contacts.GUI;
using Contacts.Model;
using Link.Client;
using Link.GUI;
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Id;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Profile.Client;
using Profile.GUI;
using Profile.Model;

namespace Melnevia.Tests;

public class ContactsLinkProfileTests
{
    /// <summary>
    /// A static constructor runs once, before the first use of the class, so id and type setup is
    /// done before any test body runs.
    /// </summary>
    static ContactsLinkProfileTests()
    {
        IdFactory.Init();
        TypeResolver.Init();
    }

    /// <summary>The apps as 050 registers them, initialised as the installer does.</summary>
    private static async Task<IApp<IFatClientContext>> App<TApp>(IServiceProvider services)
    {
        // Single throws when no app or more than one app of TApp is registered, and Cast throws
        // when that app is not an IApp<IFatClientContext>, so a bad registration fails here.
        var app = services.GetServices<IApp>().OfType<TApp>().Cast<IApp<IFatClientContext>>().Single();
        await app.Init("id", null!);
        return app;
    }

    [Fact]
    public async Task LinkAppStoresEnvelopedDataAsALoadAndShowLinkAndOpensALinkWithTheServersAnswer()
    {
        // The canned reply for the open step; the test later requires the app to hand back this
        // very instance, not an equal one.
        var opened = new GetPublicLinkResponse { Action = MelneviaAction.LoadAndShow, Data = [new("type", "T"), new("data", "{}")] };
        // Only a GetPublicLinkRequest whose Id is exactly "l1" gets an answer; any other request
        // throws with its type name, so an unexpected call fails the test.
        var client = new FakeClient(request => request switch
        {
            GenerateLinkRequest => new GenerateLinkResponse { Url = "https://chatapp.example/?i=l1" },
            GetPublicLinkRequest { Id: "l1" } => opened,
            _ => throw new InvalidOperationException(request.GetType().Name),
        });
        // A bare provider with only LinkApp registered, because this test renders no control.
        var app = await App<LinkApp>(new ServiceCollection().AddApplication<LinkApp>().BuildServiceProvider());

        // The typed request carries Type, Data, Description and Culture separately; the assertions
        // below check how the app turns them into one GenerateLinkRequest.
        var created = await app.Run("GenerateLinkWithData", new FatContext(client),
            new GenerateMelneviaPayloadEntityLinkRequest { Type = "Puzzle.PlayHouseData", Data = "{\"Name\":\"x\"}", Description = "d", Culture = "pl-PL" });
        var read = await app.Run("OpenLink", new FatContext(client), new OpenPublicLinkRequest { Id = "l1" });

        Assert.Equal("https://chatapp.example/?i=l1", Assert.IsType<GenerateLinkResponse>(created).Url);
        // Sent[0] is the generate request, because it was the first request sent.
        var sent = Assert.IsType<GenerateLinkRequest>(client.Sent[0]);
        Assert.Equal((MelneviaAction.LoadAndShow, "pl-PL"), (sent.Action, sent.Culture));
        // Collection equality is order-sensitive, so the arguments must come out as type, data,
        // description in that order.
        Assert.Equal([new("type", "Puzzle.PlayHouseData"), new("data", "{\"Name\":\"x\"}"), new("description", "d")], sent.Arguments);
        Assert.Same(opened, read);
    }

    [Fact]
    public async Task UrlPageOpensTheLinkOfItsQueryAndShowsTheServersNotFound()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddScoped<IDialogService, DialogService>();
        ctx.Services.AddSingleton<ICultureManager, CultureManager>();
        ctx.Services.AddSingleton<IApplicationRunner, NoRunner>();
        ctx.Services.AddSingleton<UrlHandlerService>();
        // This transport gives the same not-found answer to any request and keeps only the last
        // request it was sent.
        var transport = new FakeTransport(new GetPublicLinkResponse { Code = "notFound", Message = "Not found" });
        ctx.Services.AddSingleton<IClientTransport>(transport);
        ctx.Services.AddApplication<LinkApp>();
        ctx.Services.AddFatControl<GetPublicLinkResponseControl, LinkApp>();
        ctx.Services.AddFatControl<OpenLinkFromQueryControl, LinkApp>();
        var app = await App<LinkApp>(ctx.Services);
        // The URL is set on bUnit's NavigationManager before the control renders, so the control
        // can read the id from the query.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/url?i=abc");

        // MelneviaMain gets a null context; the request therefore goes out through the registered
        // IClientTransport rather than a FakeClient.
        var main = await app.Run("MelneviaMain", null!);
        // Single requires exactly one registered control to claim the payload's type.
        var control = ctx.Services.GetServices<IControlDefinition>().Single(d => d.Shows(main.GetType()));
        var cut = ctx.Render<DynamicComponent>(p => p.Add(c => c.Type, control.ControlType)
            .Add(c => c.Parameters, new Dictionary<string, object> { ["Payload"] = main, ["App"] = app }));

        // WaitForAssertion retries until the markup passes or bUnit's timeout ends, because the
        // control fetches the link after its first render.
        cut.WaitForAssertion(() => Assert.Contains("Not found", cut.Markup));
        // The query value "abc" must reach the transport as the Id of a GetPublicLinkRequest.
        Assert.Equal("abc", Assert.IsType<GetPublicLinkRequest>(transport.Sent).Id);
    }

    [Fact]
    public async Task ProfileAppGetsTheSignedInUsersProfileAndItsControlShowsIt()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddScoped<IDialogService, DialogService>();
        ctx.Services.AddSingleton<ICultureManager, CultureManager>();
        ctx.Services.AddSingleton<IApplicationRunner, NoRunner>();
        ctx.Services.AddProfileApp();
        ctx.Services.AddProfileGUI();
        // Every request gets the same profile answer, whatever its type.
        var client = new FakeClient(_ => new GetProfileResponse { User = new MelneviaUser { Name = "Ana Kovac" } });
        var app = await App<ProfileApp>(ctx.Services);

        var profile = await app.Run("Get", new FatContext(client));
        var control = ctx.Services.GetServices<IControlDefinition>().Single(d => d.Shows(profile.GetType()));
        var cut = ctx.Render<DynamicComponent>(p => p.Add(c => c.Type, control.ControlType)
            .Add(c => c.Parameters, new Dictionary<string, object> { ["Payload"] = profile, ["App"] = app }));

        // Exactly one request was sent, and it was a GetProfileRequest.
        Assert.IsType<GetProfileRequest>(Assert.Single(client.Sent));
        Assert.Contains("Ana Kovac", cut.Markup);
    }

    [Fact]
    public async Task ContactListShowsTheCachedContactsAChatLinkForMembersAndInvitationsPending()
    {
        using var ctx = new BunitContext();
        // ContactsApp, a singleton, takes the dialog service, which MAUI's container allows.
        ctx.Services.AddSingleton<IDialogService, DialogService>();
        ctx.Services.AddSingleton<ICultureManager, CultureManager>();
        ctx.Services.AddSingleton<IApplicationRunner, NoRunner>();
        ctx.Services.AddContacts<NoPhoneBook>();
        // The first contact has a user id and the second has none, only an e-mail address; the two
        // assertions below depend on that difference.
        var cache = new ContactsList { D = [new() { Id = "u1", DisplayName = "Ana" }, new() { DisplayName = "Ivo", Emails = [new("ivo@example.org")] }] };
        cache.Touch();
        // Plus10App's answer as the Ixdetia client gives it.
        var context = new FatContext(new FakeClient(_ => throw new NotSupportedException()), new CacheStorage(cache),
            action => new BasePayload<List<string>>(["ivo@example.org"]));
        var app = await App<ContactsApp>(ctx.Services);

        // The fake client throws on any request, so the list has to come from the cached
        // ContactsList and the other-apps callback.
        var list = await app.Run("MelneviaMain", context);
        var control = ctx.Services.GetServices<IControlDefinition>().Single(d => d.Shows(list.GetType()));
        var cut = ctx.Render<DynamicComponent>(p => p.Add(c => c.Type, control.ControlType)
            .Add(c => c.Parameters, new Dictionary<string, object> { ["Payload"] = list, ["App"] = app, ["Ctx"] = context }));

        // Find returns the first matching element, so the first anchor must be the chat link for
        // the contact with id u1.
        Assert.EndsWith("/chat?talkTo=u1", cut.Find("a").GetAttribute("href"));
        // The second contact's address is in the list the callback returns, and the markup must
        // mark it as a pending invitation.
        Assert.Contains("Invitation pending", cut.Markup);
    }

    [Fact]
    public async Task RefreshingContactsOfASignedInUserWithNoAddressBookYetListsThePhoneBook()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddSingleton<IDialogService, DialogService>();
        ctx.Services.AddSingleton<ICultureManager, CultureManager>();
        // No IApplicationRunner is registered here, since this test renders no control.
        ctx.Services.AddContacts<OnePhoneContact>();
        var app = await App<ContactsApp>(ctx.Services);
        // The server has no address book for a user nobody has added a contact for yet.
        var context = new FatContext(new FakeClient(_ => throw new NotSupportedException()), new MemoryStorage(), app: new MemoryStorage());

        // Both stores start empty and the fake client throws on any request. Eva exists only in
        // OnePhoneContact, so the refreshed list must have been read from the phone book.
        var refreshed = (ContactListResponse)await app.Run("RefreshContactsCache", context);

        Assert.Equal(["Eva"], refreshed.All().D.Select(c => c.DisplayName));
        Assert.False(refreshed.IsError());
    }

    /// <summary>The far side: answers each request as the server would.</summary>
    private class FakeClient(Func<IPayload, IPayload> server) : IClient
    {
        /// <summary>
        /// Holds requests in the order Request received them; Send throws and records nothing.
        /// </summary>
        public List<IPayload> Sent { get; } = [];
        public bool IsSignedIn => true;
        public event Func<MelneviaConnectionStatus, Task>? SignedInStatusChange;

        public Task Send(IPayload payload) => throw new NotSupportedException();
        public Task<bool> Init() => Task.FromResult(true);

        public Task<TResponse> Request<TResponse>(IPayload payload) where TResponse : class, IPayload
        {
            Sent.Add(payload);
            // The answer is cast to TResponse, so an answer of the wrong type throws
            // InvalidCastException inside the test.
            return Task.FromResult((TResponse)server(payload));
        }
    }

    /// <summary>
    /// Any member not passed in returns null. User, DataFeed and SharedStorage always return null.
    /// </summary>
    private class FatContext(IClient client, IUserStorage? device = null, Func<string, IPayload>? otherApps = null, IUserStorage? app = null) : IFatClientContext
    {
        public IClient Client => client;
        public UserReference User => null!;
        public string CurrentCulture => "en-US";
        public IUserStorage ApplicationStorage => app!;
        public IUserStorage DeviceStorage => device!;
        public IAppDataFeed DataFeed => null!;
        public ISharedStorageContext SharedStorage => null!;
        /// <summary>
        /// Only the action name is passed on; the application name and argument are ignored.
        /// Calling this without otherApps throws NullReferenceException.
        /// </summary>
        public Task<IPayload> RunAction(string applicationName, string actionName, IPayload? argument) =>
            Task.FromResult(otherApps!(actionName));
    }

    /// <summary>The device's store, holding the cached contact list.</summary>
    private class CacheStorage(ContactsList cached) : IUserStorage
    {
        /// <summary>
        /// The same list is returned for every id; for any T that ContactsList is not, the as-cast
        /// gives null.
        /// </summary>
        public Task<T> Get<T>(string id) where T : class, IUserEntity, new() => Task.FromResult((cached as T)!);
        public Task<IPayloadWithErrorAndId> Store<T>(T id) where T : class, IUserEntity, new() => throw new NotSupportedException();
        public Task Remove<T>(string id) where T : class, IUserEntity, new() => throw new NotSupportedException();
    }

    /// <summary>A store of entities by id, empty at first.</summary>
    private class MemoryStorage : IUserStorage
    {
        private readonly Dictionary<string, IUserEntity> _items = [];
        /// <summary>
        /// An unknown id, or an entry that is not a T, gives null.
        /// </summary>
        public Task<T> Get<T>(string id) where T : class, IUserEntity, new() => Task.FromResult((_items.GetValueOrDefault(id) as T)!);
        public Task<IPayloadWithErrorAndId> Store<T>(T item) where T : class, IUserEntity, new()
        {
            // A second item with the same Id replaces the first; a null Id makes the dictionary
            // throw ArgumentNullException.
            _items[item.Id!] = item;
            return Task.FromResult<IPayloadWithErrorAndId>(null!);
        }
        public Task Remove<T>(string id) where T : class, IUserEntity, new() => throw new NotSupportedException();
    }

    /// <summary>A phone book that lets the app read its one contact.</summary>
    private class OnePhoneContact : IContactsProvider
    {
        /// <summary>
        /// Each call builds a new one-element list.
        /// </summary>
        public Task<List<Contact>?> GetAllContacts() => Task.FromResult<List<Contact>?>([new() { DisplayName = "Eva" }]);
        public Task<bool> IsReadingAllowed() => Task.FromResult(true);
        public Task<bool> Request() => Task.FromResult(true);
    }

    /// <summary>A device without a phone book.</summary>
    private class NoPhoneBook : IContactsProvider
    {
        public Task<List<Contact>?> GetAllContacts() => Task.FromResult<List<Contact>?>([]);
        /// <summary>
        /// Reading is never allowed, and Request below never grants it.
        /// </summary>
        public Task<bool> IsReadingAllowed() => Task.FromResult(false);
        public Task<bool> Request() => Task.FromResult(false);
    }

    /// <summary>The controls inject a runner; these jobs run no other app's action.</summary>
    private class NoRunner : IApplicationRunner
    {
        /// <summary>
        /// Every member throws, so a control that tried to run another app's action would fail the
        /// test.
        /// </summary>
        public Task<IPayload> RunAction(ApplicationActionDescription a, IPayload data) => throw new NotSupportedException();
        public Task<IPayload> RunAction<TAap>(string actionName, IPayload data) where TAap : IApp => throw new NotSupportedException();
        public Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument) => throw new NotSupportedException();
        public Task<TResult> RunAction<TResult>(string applicationName, string actionName, IPayload argument)
            where TResult : class, IPayload => throw new NotSupportedException();
        public IContext GetContext(IApp melneviaClientApp) => throw new NotSupportedException();
        public Task<IContext> GetContext<T>() where T : IApp => throw new NotSupportedException();
    }

    private class FakeTransport(IPayload answer) : IClientTransport
    {
        /// <summary>
        /// Only the most recent request is kept.
        /// </summary>
        public IPayload? Sent { get; private set; }
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Derived from IsConnected, which only Connect sets.
        /// </summary>
        public State Status => IsConnected ? State.Connected : State.Disconnected;
        public event Func<IPayload, Task>? IncomingMessage;
        public event Func<ConnectionStatus, Task>? ConnectionStatusChange;

        public Task<ConnectionStatus> Connect()
        {
            IsConnected = true;
            return Task.FromResult(new ConnectionStatus { State = State.Connected });
        }

        public Task<T> Request<T>(IPayload payload, string token) where T : IPayload
        {
            Sent = payload;
            // The token is ignored and the one answer is returned for every request; a T that the
            // answer does not fit throws InvalidCastException.
            return Task.FromResult((T)answer);
        }

        public Task Disconnect() => throw new NotSupportedException();
        public Task Send(IPayload payload, string token) => throw new NotSupportedException();
        public void Subscribe<T>(IncomingMessageHandler<T> handle) where T : IPayload => throw new NotSupportedException();
        public void Subscribe(Type payloadType, IncomingMessageHandler handle) => throw new NotSupportedException();
        public Task Log(IPayload log) => throw new NotSupportedException();
    }
}
