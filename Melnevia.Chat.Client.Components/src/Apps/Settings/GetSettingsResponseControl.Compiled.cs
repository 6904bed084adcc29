/*
 * Renders the settings view for a settings payload as a hand-built Blazor render tree. The view
 * has a framed block with a diagnostics button, the current UI language and a language picker, a
 * signed-in or signed-out section chosen by SignedInDetectorControl, and a save/logout button
 * group. Click handlers call the settings app through RunAction or ApplicationRunner and store
 * results in fields (_recoveryphrase, DiagnosticsData) that the next render reads. The picked
 * language only edits Payload.Settings.UICulture in place; the culture manager applies it when
 * Save runs.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class GetSettingsResponseControl : BasePayloadControlThinClient<GetSettingsResponse, SettingsApp>
{
    /// <summary>
    /// The payload frame and the diagnostics output are checked separately, so both can appear at
    /// once. Every sequence number is a fixed literal per call site, which lets Blazor's diff match
    /// frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Payload != null)
        {
            builder.OpenComponent<FramedLine>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Classes", "m-4");
            // Casting the method group to RenderFragment lets FramedLine call BuildSettingsContent
            // later, with its own builder, inside its frame.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildSettingsContent);
            builder.CloseComponent();
        }
        if (DiagnosticsData != null)
        {
            // DiagnosticsData is null until the diagnostics button has run; after that, the
            // returned payload renders below the settings frame.
            builder.OpenComponent<DynamicUserControl>(89);
            builder.AddComponentParameter(90, "Data", DiagnosticsData);
            builder.CloseComponent();
        }
    }

    private void BuildSettingsContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-4");

        builder.OpenElement(6, "button");
        builder.AddAttribute(7, "class", "btn btn-outline-secondary float-end");
        // The callback is created with this component as receiver, so Blazor re-renders the
        // component after Diagnostics completes.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Diagnostics));
        builder.AddAttribute(9, "title", "Diagnostics");
        builder.AddContent(10, "?");
        builder.CloseElement();

        builder.OpenElement(12, "label");
        // Shows the translated name of the culture currently in the payload, so a pick made in the
        // language picker shows here on the next render.
        builder.AddContent(13, Translator.Format("selected_language_0", GetTranslatedLanguage(Payload!.Settings.UICulture)));
        builder.CloseElement();

        builder.OpenComponent<Language>(15);
        builder.AddComponentParameter(16, "Selected", Payload!.Settings.UICulture);
        // The chosen culture code is written straight into the payload; nothing is applied or sent
        // until SaveSettings runs.
        builder.AddComponentParameter(17, "SelectedChanged",
            EventCallback.Factory.Create<string>(this, value => Payload!.Settings.UICulture = value));
        builder.CloseComponent();

        builder.CloseElement();

        // Which fragment appears is decided by SignedInDetectorControl, not by the
        // Client.IsSignedIn check used for the logout button.
        builder.OpenComponent<SignedInDetectorControl>(19);
        builder.AddAttribute(20, "SignedIn", (RenderFragment)BuildSignedIn);
        builder.AddAttribute(53, "NotSignedIn", (RenderFragment)BuildNotSignedIn);
        builder.CloseComponent();

        builder.OpenComponent<FramedLine>(68);
        builder.AddComponentParameter(69, "Border", "p-4");
        builder.AddAttribute(70, "ChildContent", (RenderFragment)BuildButtons);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows one of three states, checked in this order: no private key gives the import-key
    /// prompt; a key plus a fetched phrase shows the phrase in a danger-styled panel; otherwise a
    /// button fetches the phrase. The key check comes first, so a missing key hides the phrase
    /// section entirely.
    /// </summary>
    private void BuildSignedIn(RenderTreeBuilder builder)
    {
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "m-4");
        builder.OpenElement(23, "label");
        // _userName is set only in OnInitializedAsync, so it reflects the session as it was when
        // the component initialized.
        builder.AddContent(24, Translator.Format("signedIn_0", _userName));
        builder.CloseElement();
        builder.CloseElement();

        if (!Payload!.HasPrivateKey)
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-4");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col");
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "class", "btn btn-outline-warning");
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowImportKey));
            // AddIcon takes sequence numbers 32 to 34, which is why the next content starts at 35.
            AddIcon(builder, 32, "data_transfer_upload");
            builder.AddContent(35, " ");
            builder.AddContent(36, Translator["Melnevia.Chat.Client.Components.Apps.Settings.ImportKeyControl.Header"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col mt-2 text-muted small");
            builder.AddContent(40, Translator["Melnevia.Chat.Client.Components.Apps.Settings.ImportKeyControl.RequirementNote"]);
            builder.CloseElement();

            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(_recoveryphrase))
        {
            // Reached once ShowRecoveryPhrase has stored a non-blank phrase; the text-break and
            // text-wrap classes let a long phrase wrap inside the panel.
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-4 text-break text-wrap p-4 border border-danger panel-bg-danger rounded");
            builder.OpenElement(43, "label");
            builder.AddContent(44, _recoveryphrase);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Also reached when the fetch returned no phrase, because the empty fallback string
            // fails the IsNullOrWhiteSpace test above.
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "btn btn-outline-secondary m-4");
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowRecoveryPhrase));
            AddIcon(builder, 48, "key");
            builder.AddContent(51, " ");
            builder.AddContent(52, Translator["Melnevia.Chat.Client.Components.Apps.Settings.MelneviaIdentityResponseControl.ShowMnemonic"]);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The sign-in button only asks the dialog service for a login prompt; this fragment stays
    /// until the detector reports a signed-in session.
    /// </summary>
    private void BuildNotSignedIn(RenderTreeBuilder builder)
    {
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "m-4");
        builder.OpenElement(56, "label");
        builder.AddContent(57, Translator["userIsNotSet"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(59, "button");
        builder.AddAttribute(60, "class", "m-4 btn btn-outline-warning");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignIn));
        AddIcon(builder, 62, "account_login");
        builder.AddContent(65, " ");
        builder.AddContent(66, Translator["signInControlMelneviaLoginTitle"]);
        builder.CloseElement();
    }

    /// <summary>
    /// Save is always offered, while Logout depends on Client.IsSignedIn at render time.
    /// </summary>
    private void BuildButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "btn-group");

        builder.OpenElement(73, "button");
        builder.AddAttribute(74, "class", "btn btn-outline-primary");
        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSettings));
        AddIcon(builder, 76, "check");
        builder.AddContent(79, " ");
        builder.AddContent(80, Translator["Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp.Save"]);
        builder.CloseElement();

        if (Client.IsSignedIn)
        {
            builder.OpenElement(81, "button");
            builder.AddAttribute(82, "class", "btn btn-outline-secondary ");
            builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Signout));
            AddIcon(builder, 84, "account_logout");
            builder.AddContent(87, " ");
            builder.AddContent(88, Translator["Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp.Logout"]);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Uses three consecutive sequence numbers: one for the OIcon and the next two for Name and
    /// Size. For example, 76 yields 76, 77 and 78, so the caller's next frame uses 79.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name)
    {
        builder.OpenComponent<OIcon>(sequence);
        builder.AddComponentParameter(sequence + 1, "Name", name);
        builder.AddComponentParameter(sequence + 2, "Size", "1em");
        builder.CloseComponent();
    }

    private async Task SignIn()
    {
        DialogService.RequestLoginPrompt();
    }

    private async Task Signout()
    {
        // Passing null to SetSession clears the session; the re-render then drops the signed-in
        // parts through the detector and the IsSignedIn check.
        await SessionService.SetSession(null);
        await InvokeAsync(StateHasChanged);
    }

    [Inject] private ISessionService SessionService { get; set; } = null!;

    [Inject] private IClient Client { get; set; } = null!;

    private async Task SaveSettings()
    {
        // The chosen culture is applied locally before the Save action sends the payload.
        T.SetupCulture(Payload!.Settings.UICulture);
        await RunAction("Save", Payload);
        await InvokeAsync(StateHasChanged);
    }
    private async Task ShowRecoveryPhrase()
    {
        // GetIdentity is called without a payload. A null response or null phrase becomes an empty
        // string, which keeps BuildSignedIn on the show button.
        MelneviaIdentityResponse? res = await RunAction<MelneviaIdentityResponse>("GetIdentity", null);
        _recoveryphrase = res?.MnemonicPhrase ?? string.Empty;
        await InvokeAsync(StateHasChanged);
    }

    private string _recoveryphrase = string.Empty;
    private string _userName = string.Empty;

    /// <summary>
    /// Only a signed-in client needs a display name; otherwise _userName stays empty.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (Client.IsSignedIn)
        {
            _userName = await GetDisplayName();
        }
    }

    private async Task<string> GetDisplayName()
    {
        // Builds "Name <email> (id)", leaving out the bracketed part when LastEmail is empty. For
        // example, display name "Admin", empty LastEmail and user id 42 give "Admin (42)".
        SessionInformation session = await SessionService.LoadSession();
        string le = Payload!.Settings.LastEmail;
        string email = string.IsNullOrEmpty(le) ? "" : $" <{le}>";
        string display = $"{session.DisplayName}{email} ({session.MelneviaUserId})";
        return display;
    }

    /// <summary>
    /// Set by Diagnostics and read by BuildRenderTree.
    /// </summary>
    private IPayload? DiagnosticsData { get; set; } = null;

    private string? GetTranslatedLanguage(string culture)
    {
        // Finds the culture entry whose Code matches exactly, then translates its NameKey.
        CultureData cult = T.Cultures.FirstOrDefault(x => x.Code == culture)!;
        return Translator[cult.NameKey];
    }

    /// <summary>
    /// Shows the import key control by calling the ShowImportKey action
    /// and displaying the result in the parent frame.
    /// </summary>
    private async Task ShowImportKey()
    {
        // The settings app answers with an ImportKeyRequest payload, which the parent frame then
        // shows.
        ImportKeyRequest request = await RunAction<ImportKeyRequest>("ShowImportKey", null);
        await ParentFrame!.Show(request);
    }

    /// <summary>
    /// For the Save action, matched by its fully qualified name, only the culture is reapplied. Any
    /// other action that returned a payload has it shown in the parent frame, and a null payload is
    /// ignored.
    /// </summary>
    private async Task ActionCalled((ApplicationActionDescription Action, IPayload? Payload) ip)
    {
        if (ip.Action.Name == "Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp.Save")
        {
            T.SetupCulture(Payload!.Settings.UICulture);
        }else if (ip.Payload != null)
        {
            await ParentFrame!.Show(ip.Payload);
        }
    }

    /// <summary>
    /// Returns false, so the base control is told this view has no actions of its own.
    /// </summary>
    public override bool HasActions => false;

    [Inject] private IApplicationRunner ApplicationRunner { get; set; } = null!;
    [Inject] private ITranslator<TransC> Translator { get; set; } = null!;
    /// <summary>
    /// T is the culture manager used to list and apply cultures; Translator resolves text keys.
    /// </summary>
    [Inject] private ICultureManager T { get; set; } = null!;

    private async Task Diagnostics()
    {
        // Calls the runner directly instead of RunAction; the event callback's automatic re-render
        // displays the returned payload.
        DiagnosticsData = await ApplicationRunner.RunAction<SettingsApp>("Diagnostics");
    }
}
