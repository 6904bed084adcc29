/*
 * Tests two client pieces. The first is the login prompt raised through IDialogService, which is
 * captured from its event and rendered the way the dialog strip renders a notification. The second
 * is the JS application manager building a runnable app from a package. ScriptedEngine stands in
 * for the sandbox: it returns the fixed manifest for every evaluation, records the name of each
 * injected module, and records the last module-and-method call.
 */
using System.Text.Json;
using Bunit;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Id;
using Melnevia.Chat.JSApplication;
using Melnevia.Chat.JSApplication.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Tests;

public class ControlsTests
{
    static ControlsTests() => IdFactory.Init();

    [Fact]
    public void LoginPromptRendersConnectionErrorWhoseButtonOpensSignInWithTheReturnUrl()
    {
        using var ctx = new BunitContext();
        // DialogService as 009 registers it, beside the part's own registrations.
        ctx.Services.AddScoped<IDialogService, DialogService>();
        ctx.Services.AddClientControls();
        var dialogs = ctx.Services.GetRequiredService<IDialogService>();
        INotification? shown = null;
        // Each raised dialog overwrites shown, so after the request it holds the last
        // notification.
        dialogs.OnDialogRequested += (_, n) => shown = n;

        dialogs.RequestLoginPrompt("/chat");

        // Rendered the way the dialog strip renders an Info notification.
        Assert.Equal(NotificationType.Info, shown!.Type);
        var cut = ctx.Render<DynamicComponent>(p => p.Add(c => c.Type, shown.Prompt)
            .Add(c => c.Parameters, new Dictionary<string, object> { ["Payload"] = shown.Data! }));
        Assert.Contains("Failed to connect", cut.Markup);
        Assert.Contains("<path d=", cut.Markup);
        cut.Find("#connectionErrorSignInButton").Click();
        // The return URL is escaped into the query: "/chat" becomes "%2Fchat".
        Assert.EndsWith("/signin?returnUrl=%2Fchat", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task JSApplicationGetsOneActionPerManifestEntryThatCallsMainWithTheSchemaType()
    {
        var dir = Directory.CreateTempSubdirectory();
        var main = Path.Combine(dir.FullName, "main.js");
        // The file content does not matter for the manifest, because the engine returns its fixed
        // manifest whatever code it evaluates.
        File.WriteAllText(main, "export const manifest = {};");
        var engine = new ScriptedEngine("""
            {"description":"calc","actions":[{"name":"add","functionName":"sum","resultTypeName":"Total"}],
             "payloadTypes":[{"title":"Total","type":"object","properties":{"value":{"type":"integer"}}}]}
            """);
        var provider = new JSEngineProvider();
        provider.SetEngine(engine);

        var app = await new JSApplicationManagerApp().CreateAppInGui(provider, new JSApplicationPackage
        {
            ApplicationId = "calc", AuthorId = "a1", Name = "Calc", Files = [new JSApplicationFile(main)]
        });
        var result = await app.Run("add", null!);

        // Distinct then Single allows repeated injections but requires every injected module to be
        // named "main".
        Assert.Equal("main", Assert.Single(engine.Modules.Distinct()));
        // The result's type is built at run time: its namespace is the package Name "Calc" and its
        // type name is the schema title "Total".
        Assert.Equal("Calc.Total", result.GetType().FullName);
        // The manifest maps action "add" to function "sum", so running the action calls sum on
        // module main.
        Assert.Equal("main.sum", engine.Called);
    }

    /// <summary>Answers as the sandbox does: the manifest it was given, and an empty result.</summary>
    private class ScriptedEngine(string manifest) : IJSEngine
    {
        public List<string> Modules { get; } = [];
        public string? Called { get; private set; }

        public Task InjectPredefinedModuleInSandbox(string moduleName, string moduleContent)
        {
            Modules.Add(moduleName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The code is ignored. The web options read the manifest's camelCase properties
        /// case-insensitively.
        /// </summary>
        public Task<T> EvaluateInSandbox<T>(string javascriptCode, bool catchOutput = true) =>
            Task.FromResult(JsonSerializer.Deserialize<T>(manifest, JsonSerializerOptions.Web)!);

        public Task<T> CallMethod<T>(string moduleName, string methodName, object? args = null)
        {
            Called = moduleName + "." + methodName;
            // "{}" yields an instance with every property left at its default.
            return Task.FromResult(JsonSerializer.Deserialize<T>("{}")!);
        }

        public Task ScrollToEnd(object reference) => Task.CompletedTask;
        public Task Log(string message) => Task.CompletedTask;
        public Task InitializeSandbox(string iframeId) => Task.CompletedTask;
    }
}
