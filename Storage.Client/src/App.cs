/*
 * Defines a utility app on the fat-client base. On initialization it registers one action, whose
 * handler returns a new payload carrying a list of strings. The injected translator, client and
 * storage provider are kept in fields.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Storage.Client;

public class App(
        ITranslator<Translations> translator,
        IClient client,
        IServerStorageProvider serverStorageProvider) : BaseFatClientApp(translator) {

    private readonly ITranslator<Translations> translator = translator;
    private readonly IClient client = client;
    private readonly IServerStorageProvider serverStorageProvider = serverStorageProvider;

    /// <summary>
    /// Tells the base class that this app is a utility. The getter always returns true.
    /// </summary>
    public override bool IsUtility { get => true; }

    protected override async Task OnInit() {
        AddAction<BasePayload<List<string>>>(MelneviaMain);
    }

    /// <summary>
    /// Ignores the context and returns a fresh payload built with the default constructor on every
    /// call.
    /// </summary>
    private async Task<BasePayload<List<string>>> MelneviaMain(IFatClientContext context) {
        return new BasePayload<List<string>>();
    }
}
