/*
 * Renders a settings card where the user either pastes a mnemonic phrase to import a key or asks
 * for the key to be recreated, sends that request through RunAction, and hands the result to
 * ParentFrame.Show. The textarea is bound to Payload.MnemonicPhrase, which OnInitializedAsync
 * creates before the first render if none was supplied. Four fields hold the view state: the two
 * alert messages, a busy flag that disables every input and button while a request runs, and a
 * flag that swaps the recreate button for a confirm/cancel pair. Recreation takes two clicks:
 * RequestKeyRecreation arms the confirmation, then RecreateKey sends the request or CancelRecreate
 * disarms it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class ImportKeyControl : BasePayloadControlThinClient<ImportKeyRequest, SettingsApp>
{
    /// <summary>
    /// Text joins this prefix to a short key to build the full translation key, so "Header" is
    /// looked up as the prefix followed by "Header".
    /// </summary>
    private const string KeyPrefix = "Melnevia.Chat.Client.Components.Apps.Settings.ImportKeyControl.";

    private string? _errorMessage;
    private string? _successMessage;
    private bool _isProcessing;
    private bool _confirmRecreate;

    private string Text(string key) => Application.Translator.Format(KeyPrefix + key);

    /// <summary>
    /// Uses three sequence numbers (sequence, +1, +2), so callers skip three past the icon. For
    /// example, the header icon at 7 occupies 7 to 9, and the next content starts at 10.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name, string size)
    {
        builder.OpenComponent<OIcon>(sequence);
        builder.AddComponentParameter(sequence + 1, "Name", name);
        builder.AddComponentParameter(sequence + 2, "Size", size);
        builder.CloseComponent();
    }

    /// <summary>
    /// Occupies eight sequence numbers: the div at sequence, class and role at +1 and +2, the icon
    /// at +3 to +5, and the space and message at +6 and +7. The error alert therefore spans 15 to
    /// 22, and the success alert spans 23 to 30 before the form group opens at 31.
    /// </summary>
    private static void AddAlert(RenderTreeBuilder builder, int sequence, string cssClass, string icon, string message)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, "role", "alert");
        AddIcon(builder, sequence + 3, icon, "1em");
        builder.AddContent(sequence + 6, " ");
        builder.AddContent(sequence + 7, message);
        builder.CloseElement();
    }

    /// <summary>
    /// Sequence numbers are fixed per source position and must not overlap. This lets Blazor match
    /// frames across renders while the conditional alerts and confirmation buttons appear and
    /// disappear.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "container mt-4 mb-4");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "card");

        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "card-header bg-primary text-white");
        __builder.OpenElement(6, "h4");
        AddIcon(__builder, 7, "key", "1em");
        __builder.AddContent(10, " ");
        __builder.AddContent(11, Text("Header"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\r\n        ");

        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "card-body");

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            AddAlert(__builder, 15, "alert alert-danger", "x_circle", _errorMessage);
        }

        if (!string.IsNullOrEmpty(_successMessage))
        {
            AddAlert(__builder, 23, "alert alert-success", "check_circle", _successMessage);
        }

        __builder.OpenElement(31, "div");
        __builder.AddAttribute(32, "class", "mb-3");
        __builder.OpenElement(33, "label");
        __builder.AddAttribute(34, "for", "mnemonicPhrase");
        __builder.AddAttribute(35, "class", "form-label");
        __builder.OpenElement(36, "strong");
        __builder.AddContent(37, Text("MnemonicLabel"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(38, "\r\n                ");
        __builder.OpenElement(39, "textarea");
        __builder.AddAttribute(40, "id", "mnemonicPhrase");
        __builder.AddAttribute(41, "class", "form-control font-monospace");
        __builder.AddAttribute(42, "rows", "4");
        __builder.AddAttribute(43, "placeholder", Text("MnemonicPlaceholder"));
        // Blazor omits a boolean attribute whose value is false, so the textarea is disabled only
        // while _isProcessing is true.
        __builder.AddAttribute(44, "disabled", _isProcessing);
        // Payload is dereferenced with ! here, which relies on OnInitializedAsync having created
        // it.
        __builder.AddAttribute(45, "value", BindConverter.FormatValue(Payload!.MnemonicPhrase, culture: null));
        // Together with the value written above, this binder keeps Payload.MnemonicPhrase in step
        // with the textarea. It updates on the change event, which fires when the field loses
        // focus after an edit, not on each keystroke.
        __builder.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => Payload!.MnemonicPhrase = value, Payload!.MnemonicPhrase, culture: null));
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
        __builder.AddMarkupContent(47, "\r\n                ");
        __builder.OpenElement(48, "div");
        __builder.AddAttribute(49, "class", "form-text");
        AddIcon(__builder, 50, "info_circle", "0.9em");
        __builder.AddContent(53, " ");
        __builder.AddContent(54, Text("Info"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(55, "\r\n\r\n            ");

        __builder.OpenElement(56, "div");
        __builder.AddAttribute(57, "class", "mt-4");
        __builder.OpenElement(58, "div");
        __builder.AddAttribute(59, "class", "alert alert-warning");
        __builder.AddAttribute(60, "role", "alert");
        __builder.OpenElement(61, "h6");
        AddIcon(__builder, 62, "shield_exclamation", "1em");
        __builder.AddContent(65, " ");
        __builder.AddContent(66, Text("SecurityNoticeTitle"));
        __builder.CloseElement();
        __builder.AddMarkupContent(67, "\r\n                    ");
        __builder.OpenElement(68, "ul");
        __builder.AddAttribute(69, "class", "mb-0");
        __builder.OpenElement(70, "li");
        __builder.AddContent(71, Text("SecurityBullet1"));
        __builder.CloseElement();
        __builder.AddMarkupContent(72, "\r\n                        ");
        __builder.OpenElement(73, "li");
        __builder.AddContent(74, Text("SecurityBullet2"));
        __builder.CloseElement();
        __builder.AddMarkupContent(75, "\r\n                        ");
        __builder.OpenElement(76, "li");
        __builder.AddContent(77, Text("SecurityBullet3"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(78, "\r\n\r\n            ");

        __builder.OpenElement(79, "div");
        __builder.AddAttribute(80, "class", "mt-4");
        __builder.OpenElement(81, "button");
        __builder.AddAttribute(82, "class", "btn btn-primary me-2");
        __builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportKey));
        __builder.AddAttribute(84, "disabled", _isProcessing);
        AddIcon(__builder, 85, "data_transfer_upload", "1em");
        __builder.AddContent(88, " ");
        __builder.AddContent(89, Text("ImportButton"));
        __builder.CloseElement();

        // The confirm branch uses 90 to 104, with the cancel icon taking 102 to 104. The else
        // branch starts at 105, so the two branches never share sequence numbers.
        if (_confirmRecreate)
        {
            __builder.OpenElement(90, "span");
            __builder.AddAttribute(91, "class", "ms-2");
            __builder.OpenElement(92, "button");
            __builder.AddAttribute(93, "class", "btn btn-danger me-2");
            __builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RecreateKey));
            __builder.AddAttribute(95, "disabled", _isProcessing);
            __builder.AddContent(96, Text("ConfirmRecreateButton"));
            __builder.CloseElement();
            __builder.AddMarkupContent(97, "\r\n                        ");
            __builder.OpenElement(98, "button");
            __builder.AddAttribute(99, "class", "btn btn-outline-secondary");
            __builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRecreate));
            __builder.AddAttribute(101, "disabled", _isProcessing);
            AddIcon(__builder, 102, "circle_x", "1em");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            var recreateLabel = Text("RecreateKeyButton");
            __builder.OpenElement(105, "button");
            __builder.AddAttribute(106, "class", "btn btn-outline-danger");
            __builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestKeyRecreation));
            __builder.AddAttribute(108, "disabled", _isProcessing);
            __builder.AddAttribute(109, "title", recreateLabel);
            __builder.AddAttribute(110, "aria-label", Text("RecreateKeyButton"));
            AddIcon(__builder, 111, "fire", "1em");
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
    
    protected override async Task OnInitializedAsync()
    {
        // Creates an empty request when none was supplied, so the Payload! accesses and the binder
        // in the render have an object to work on.
        if (Payload == null)
        {
            Payload = new ImportKeyRequest();
        }
        await base.OnInitializedAsync();
    }

    private async Task ImportKey()
    {
        // Input that is only whitespace counts as empty, and no request is sent. The error key
        // goes to the translator as written, without KeyPrefix.
        if (Payload == null || string.IsNullOrWhiteSpace(Payload.MnemonicPhrase))
        {
            _errorMessage = Application.Translator.Format("pleaseEnterMnemonicPhrase");
            _successMessage = null;
            return;
        }

        _isProcessing = true;
        _errorMessage = null;
        _successMessage = null;
        // Renders at once so the controls show as disabled and old alerts disappear before the
        // awaited request starts.
        StateHasChanged();

        try
        {
            // On success the response is shown through ParentFrame.Show. An exception from either
            // call is caught, and its message is shown through the "importFailed_0" translation.
            var response = await RunAction<ImportKeyResponse>(nameof(ImportKey), Payload);
            await ParentFrame.Show(response);
        }
        catch (Exception ex)
        {
            _errorMessage = Application.Translator.Format("importFailed_0", ex.Message);
            _successMessage = null;
        }
        finally
        {
            // Runs on both the success and the failure path, re-enabling the controls and
            // rendering the outcome.
            _isProcessing = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// First step of the two-click recreate. Setting the flag makes the next render show the
    /// confirm and cancel buttons in place of the fire button, and any alerts are cleared.
    /// </summary>
    private void RequestKeyRecreation()
    {
        _confirmRecreate = true;
        _errorMessage = null;
        _successMessage = null;
    }

    /// <summary>
    /// Brings back the single recreate button without sending anything.
    /// </summary>
    private void CancelRecreate()
    {
        _confirmRecreate = false;
    }

    /// <summary>
    /// Sends the current Payload with the RecreateKey action and passes the identity response to
    /// ParentFrame.Show. A failure is reported through "recreateKeyFailed_0" with the exception
    /// message.
    /// </summary>
    private async Task RecreateKey()
    {
        _isProcessing = true;
        _errorMessage = null;
        _successMessage = null;
        StateHasChanged();

        try
        {
            var identity = await RunAction<MelneviaIdentityResponse>(nameof(RecreateKey), Payload);
            await ParentFrame.Show(identity);
        }
        catch (Exception ex)
        {
            _errorMessage = Application.Translator.Format("recreateKeyFailed_0", ex.Message);
        }
        finally
        {
            _isProcessing = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Fetches the settings through the "GetSettings" action with a null payload and shows that
    /// response in the parent frame.
    /// </summary>
    private async Task Cancel()
    {
        var settingsRequest = await RunAction<GetSettingsResponse>("GetSettings", null);
        await ParentFrame.Show(settingsRequest);
    }
}
