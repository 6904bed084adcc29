/*
 * Tests the core runtime using two small apps. EchoApp's one action returns the request text with
 * "!" added. FailingApp's one action throws with the request text as the message, and it carries
 * an invariant-culture translation for one key. The tests cover finding an action by name,
 * translating failure messages, the payload envelope's JSON round trip, StaticTranslator's culture
 * fallback, how the installer assigns ids, and recovering a key from its mnemonic.
 */
using System.Globalization;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Crypt;
using Melnevia.Chat.Id;
using Melnevia.Chat.Logic.Common;
using Melnevia.Chat.Messaging;
using Microsoft.Extensions.Logging.Abstractions;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Melnevia.Tests;

public class EchoRequest : BasePayload
{
    public string Text { get; set; } = string.Empty;
}

public class EchoApp : BaseApp<IContext>
{
    protected override Task OnInit()
    {
        // The action is registered under the app type's full name plus ".Echo", as the first test
        // asserts.
        AddAction<EchoRequest, EchoRequest>(Echo);
        return Task.CompletedTask;
    }

    private Task<EchoRequest> Echo(IContext context, EchoRequest request) =>
        Task.FromResult(new EchoRequest { Text = request.Text + "!" });
}

/// <summary>
/// The "" entry is the invariant set that any culture falls back to, so "boom" translates whatever
/// the culture.
/// </summary>
public class FailingApp() : BaseApp<IContext>(new StaticTranslator(new TranslationSet
{
    Translations = { [""] = new Translation { Entries = { ["boom"] = "It broke" } } }
}))
{
    protected override Task OnInit()
    {
        AddAction<EchoRequest, EchoRequest>(Fail);
        return Task.CompletedTask;
    }

    // The message is the request text, so each test chooses whether it matches a translation key.
    private Task<EchoRequest> Fail(IContext context, EchoRequest request) => throw new Exception(request.Text);
}

public class CoreTests
{
    static CoreTests()
    {
        IdFactory.Init();
        TypeResolver.Init();
    }

    [Fact]
    public async Task AppActionIsFoundByFullNameAndDottedSuffixAndRunsWithItsArgument()
    {
        var app = new EchoApp();
        await app.Init("echo", null!);
        var fullName = typeof(EchoApp).FullName + ".Echo";
        Assert.Equal(fullName, Assert.Single(app.GetActions()).Name);

        // Three forms match: the full name, the last two dotted segments, and the lower-case last
        // segment, so the match ignores case.
        foreach (var name in new[] { fullName, "EchoApp.Echo", "echo" })
        {
            var result = await app.Run(name, null!, new EchoRequest { Text = "hi" });
            Assert.Equal("hi!", Assert.IsType<EchoRequest>(result).Text);
        }

        // A name whose segments match no registered action throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => app.Run("Tests.Echo2", null!));
        // A part of a name that is not a whole dotted segment does not match.
        await Assert.ThrowsAsync<InvalidOperationException>(() => app.Run("cho", null!));
    }

    [Fact]
    public async Task AFailingActionPassesOnItsMessageTranslatedWhereTheAppHasATextForIt()
    {
        var app = new FailingApp();
        await app.Init("fail", null!);

        // The action's exception comes back wrapped in RunActionException; the inner message is
        // translated when a text exists for it.
        var translated = await Assert.ThrowsAsync<RunActionException>(() => app.Run("Fail", null!, new EchoRequest { Text = "boom" }));
        var untranslated = await Assert.ThrowsAsync<RunActionException>(() => app.Run("Fail", null!, new EchoRequest { Text = "Disk full" }));

        Assert.Equal("It broke", translated.InnerException!.Message);
        Assert.Equal("Disk full", untranslated.InnerException!.Message);
    }

    [Fact]
    public void PayloadEnvelopeRoundTripsThroughJsonToTheSamePayloadType()
    {
        var json = new PayloadEnvelope(new EchoRequest { Text = "hello", Culture = "pl-PL" }) { Token = "t" }.Serialize();

        var envelope = PayloadEnvelope.Deserialize(json);

        Assert.Equal(typeof(EchoRequest).FullName, envelope.TypeName);
        Assert.Equal("t", envelope.Token);
        var payload = Assert.IsType<EchoRequest>(envelope.D);
        Assert.Equal("hello", payload.Text);
        Assert.Equal("pl-PL", payload.Culture);
    }

    [Fact]
    public void StaticTranslatorTakesTheExactCultureThenTheInvariantSetThenTheKey()
    {
        var translator = new StaticTranslator(new TranslationSet
        {
            Translations =
            {
                ["pl-PL"] = new Translation { Entries = { ["Hi"] = "Cześć {0}" } },
                [""] = new Translation { Entries = { ["Hi"] = "Hi {0}", ["Bye"] = "Bye" } },
            }
        });

        // "pl-PL" has its own "Hi". "en-GB" has no set, so it falls back to the "" set. "Bye"
        // exists only in the "" set. An absent key comes back as itself in brackets.
        Assert.Equal("Cześć Ala", translator.FormatWithCulture("pl-PL", "Hi", "Ala"));
        Assert.Equal("Hi Ala", translator.FormatWithCulture("en-GB", "Hi", "Ala"));
        Assert.Equal("Bye", translator.ValueWithCulture("pl-PL", "Bye"));
        Assert.Equal("[Missing]", translator.ValueWithCulture("pl-PL", "Missing"));
        // A translation whose placeholders don't fit the arguments comes back unformatted.
        Assert.Equal("Hi {0}", translator.FormatWithCulture("de-DE", "Hi"));

        // CurrentCulture is saved and restored in finally, so later tests on this thread don't run
        // under pl-PL.
        var previous = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
            Assert.Equal("Cześć Ola", translator.Format("Hi", "Ola"));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void ApplicationInstallerGivesEachRegisteredAppItsFixedId()
    {
        // Only the logger is real; the two other dependencies are null.
        var installer = new ApplicationInstaller(NullLogger<ApplicationInstaller>.Instance, null!, null!);

        var apps = installer.Install([new PGP.Client.PGPApp()]);

        // The PGP app must be installed under the one fixed key in the installer's table.
        Assert.IsType<PGP.Client.PGPApp>(Assert.Single(apps, a => a.Key == "Ua4mZN7dhsZVFgnPb4kIy").Value);
        // Client and server halves share one id, so the same half twice is refused.
        Assert.Throws<MelneviaException>(() => installer.Install([new PGP.Client.PGPApp(), new PGP.Client.PGPApp()]));
        // An app the table doesn't list is installed under a new id.
        Assert.IsType<EchoApp>(Assert.Single(installer.Install([new EchoApp()])).Value);
    }

    [Fact]
    public void CryptHelperRecoversTheSameKeyFromTheMnemonicThatCreatedIt()
    {
        var created = CryptHelper.GenerateKeyPair("user@chat.example");

        Assert.True(CryptHelper.IsValidMnemonic(created.MnemonicPhrase));
        var recovered = CryptHelper.RecoverKeyPair(created.MnemonicPhrase, "user@chat.example");

        Assert.Equal(Fingerprint(created.PublicKey), Fingerprint(recovered.PublicKey));

        var words = created.MnemonicPhrase.Split(' ');
        // Word 3 is replaced by word 4, or by word 5 when words 3 and 4 are equal, so the phrase
        // always changes and must then fail validation.
        words[3] = words[3] == words[4] ? words[5] : words[4];
        Assert.False(CryptHelper.IsValidMnemonic(string.Join(' ', words)));
        Assert.Throws<ArgumentException>(() => CryptHelper.RecoverKeyPair("not a phrase", "user@chat.example"));
    }

    /// <summary>
    /// Removes the ASCII armour, parses the single key ring, and returns the hex fingerprint of its
    /// master public key, so two armoured texts compare equal exactly when they hold the same key.
    /// </summary>
    private static string Fingerprint(string armoredPublicKey)
    {
        using var stream = PgpUtilities.GetDecoderStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(armoredPublicKey)));
        var ring = new PgpPublicKeyRingBundle(stream).GetKeyRings().Cast<PgpPublicKeyRing>().Single();
        return Convert.ToHexString(ring.GetPublicKey().GetFingerprint());
    }
}
