/*
 * Renders a settings card where the user enters a mnemonic phrase and either imports a key from it
 * or, after an inline two-step confirmation, recreates the key. The markup is driven by private
 * state: error and success text, a processing flag that disables the textarea and buttons, and a
 * confirmation flag that swaps the fire button for confirm and cancel buttons. Each button handler
 * sets that state, calls a named backend action through RunAction with the payload, and passes the
 * typed response to ParentFrame.Show. Failures are caught and shown as translated error text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

/// <summary>
/// Control for importing/restoring identity from mnemonic phrase.
/// Allows users to restore their Chat identity and key from a backup mnemonic phrase.
/// </summary>
public class ImportKeyControl : BasePayloadControlThinClient<ImportKeyRequest, SettingsApp>
{
    /// <summary>
    /// Text appends a short key to this prefix to build the full resource key for each label.
    /// </summary>
    private const string ResourcePrefix = "Melnevia.Chat.Client.Components.Apps.Settings.ImportKeyControl.";

    /// <summary>
    /// Rendered as a red alert whenever it is non-empty; null and the empty string both hide it.
    /// </summary>
    private string? _errorMessage;
    private string? _successMessage;
    /// <summary>
    /// True while a backend call is awaited. Every input and button binds its disabled attribute to
    /// this flag, so a second click cannot start another call before the first one finishes.
    /// </summary>
    private bool _isProcessing;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals and are not reused, so the renderer can match frames
        // between renders. After each AddIcon call the next number skips by three because the
        // helper uses sequence, sequence+1 and sequence+2. For example, the icon at 7 takes 7, 8
        // and 9, so the following content starts at 10.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container mt-4 mb-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card");

        // Header
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header bg-primary text-white");
        builder.OpenElement(6, "h4");
        AddIcon(builder, 7, "key", "1em");
        builder.AddContent(10, " ");
        builder.AddContent(11, Text("Header"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n        ");

        // Body
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "card-body");

        // Both alerts are shown before the form, so a message stays visible above the input until
        // a handler clears it.
        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "alert alert-danger");
            builder.AddAttribute(17, "role", "alert");
            AddIcon(builder, 18, "x_circle", "1em");
            builder.AddContent(21, " ");
            builder.AddContent(22, _errorMessage);
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(_successMessage))
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "alert alert-success");
            builder.AddAttribute(25, "role", "alert");
            AddIcon(builder, 26, "check_circle", "1em");
            builder.AddContent(29, " ");
            builder.AddContent(30, _successMessage);
            builder.CloseElement();
        }

        // Mnemonic input
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "mb-3");
        builder.OpenElement(33, "label");
        builder.AddAttribute(34, "for", "mnemonicPhrase");
        builder.AddAttribute(35, "class", "form-label");
        builder.OpenElement(36, "strong");
        builder.AddContent(37, Text("MnemonicLabel"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n                ");
        builder.OpenElement(39, "textarea");
        builder.AddAttribute(40, "id", "mnemonicPhrase");
        builder.AddAttribute(41, "class", "form-control font-monospace");
        builder.AddAttribute(42, "rows", "4");
        builder.AddAttribute(43, "placeholder", Text("MnemonicPlaceholder"));
        builder.AddAttribute(44, "disabled", _isProcessing);
        // Two-way binding: the value comes from Payload.MnemonicPhrase, and the onchange binder
        // writes the edited text back. The textarea's change event fires when the edit is
        // committed, such as on blur, not on every keystroke.
        builder.AddAttribute(45, "value", BindConverter.FormatValue(Payload.MnemonicPhrase, culture: null));
        builder.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(
            this,
            value => Payload.MnemonicPhrase = value,
            Payload.MnemonicPhrase,
            culture: null));
        // Marks the onchange binder as the source of updates to "value", so the renderer keeps the
        // DOM value in step with the bound field.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(47, "\r\n                ");
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "form-text");
        AddIcon(builder, 50, "info_circle", "0.9em");
        builder.AddContent(53, " ");
        builder.AddContent(54, Text("Info"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(55, "\r\n\r\n            ");

        // Security notice
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "mt-4");
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "alert alert-warning");
        builder.AddAttribute(60, "role", "alert");
        builder.OpenElement(61, "h6");
        AddIcon(builder, 62, "shield_exclamation", "1em");
        builder.AddContent(65, " ");
        builder.AddContent(66, Text("SecurityNoticeTitle"));
        builder.CloseElement();
        builder.AddMarkupContent(67, "\r\n                    ");
        builder.OpenElement(68, "ul");
        builder.AddAttribute(69, "class", "mb-0");
        builder.OpenElement(70, "li");
        builder.AddContent(71, Text("SecurityBullet1"));
        builder.CloseElement();
        builder.AddMarkupContent(72, "\r\n                        ");
        builder.OpenElement(73, "li");
        builder.AddContent(74, Text("SecurityBullet2"));
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n                        ");
        builder.OpenElement(76, "li");
        builder.AddContent(77, Text("SecurityBullet3"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(78, "\r\n\r\n            ");

        // Actions
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "mt-4");
        builder.OpenElement(81, "button");
        builder.AddAttribute(82, "class", "btn btn-primary me-2");
        builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportKey));
        builder.AddAttribute(84, "disabled", _isProcessing);
        AddIcon(builder, 85, "data_transfer_upload", "1em");
        builder.AddContent(88, " ");
        builder.AddContent(89, Text("ImportButton"));
        builder.CloseElement();

        // The two branches use separate sequence ranges, 90 to 104 and 105 to 113. Flipping
        // _confirmRecreate therefore swaps these elements out instead of patching one into the
        // other.
        if (_confirmRecreate)
        {
            builder.OpenElement(90, "span");
            builder.AddAttribute(91, "class", "ms-2");
            builder.OpenElement(92, "button");
            builder.AddAttribute(93, "class", "btn btn-danger me-2");
            builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RecreateKey));
            builder.AddAttribute(95, "disabled", _isProcessing);
            builder.AddContent(96, Text("ConfirmRecreateButton"));
            builder.CloseElement();
            builder.AddMarkupContent(97, "\r\n                        ");
            builder.OpenElement(98, "button");
            builder.AddAttribute(99, "class", "btn btn-outline-secondary");
            builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRecreate));
            builder.AddAttribute(101, "disabled", _isProcessing);
            // This button shows only an icon, which takes sequence numbers 102 to 104.
            AddIcon(builder, 102, "circle_x", "1em");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The button shows only the fire icon, so its translated label is used as both the
            // tooltip and the accessible name.
            var recreateLabel = Text("RecreateKeyButton");
            builder.OpenElement(105, "button");
            builder.AddAttribute(106, "class", "btn btn-outline-danger");
            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestKeyRecreation));
            builder.AddAttribute(108, "disabled", _isProcessing);
            builder.AddAttribute(109, "title", recreateLabel);
            builder.AddAttribute(110, "aria-label", recreateLabel);
            AddIcon(builder, 111, "fire", "1em");
            builder.CloseElement();
        }

        // Closes the actions div, the card body, the card and the outer container, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders an icon component; uses the given sequence number and the two that follow it.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name, string size)
    {
        // The icon is a child component configured only through its Name and Size parameters.
        builder.OpenComponent<OIcon>(sequence);
        builder.AddComponentParameter(sequence + 1, "Name", name);
        builder.AddComponentParameter(sequence + 2, "Size", size);
        builder.CloseComponent();
    }

    /// <summary>
    /// Screen labels use keys under this control's prefix. For example, "Header" becomes
    /// "Melnevia.Chat.Client.Components.Apps.Settings.ImportKeyControl.Header". The error messages
    /// above use bare keys instead.
    /// </summary>
    private string Text(string key) => Application.Translator.Format(ResourcePrefix + key);

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        // Initialize empty payload for new import operation
        Payload ??= new ImportKeyRequest();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Executes the key import operation.
    /// </summary>
    private async Task ImportKey()
    {
        // Validate input
        if (Payload == null || string.IsNullOrWhiteSpace(Payload.MnemonicPhrase))
        {
            // A null payload or a phrase that is blank or only whitespace, such as "   ", stops
            // here. No backend call is made and the processing flag is never set. This uses a bare
            // translation key, not the control prefix.
            _errorMessage = Application.Translator.Format("pleaseEnterMnemonicPhrase");
            _successMessage = null;
            return;
        }

        // Reset state
        _isProcessing = true;
        _errorMessage = null;
        _successMessage = null;
        // Re-renders before the await so the disabled controls appear while the call is running.
        StateHasChanged();

        try
        {
            // Call backend to import key
            var response = await RunAction<ImportKeyResponse>("ImportKey", Payload);
            // Only reached if RunAction returns without throwing. The response is then handed to
            // the parent frame to display.
            await ParentFrame.Show(response);
        }
        catch (Exception ex)
        {
            // The exception message fills placeholder 0 of the translated text.
            _errorMessage = Application.Translator.Format("importFailed_0", ex.Message);
            _successMessage = null;
        }
        finally
        {
            // Runs on both success and failure, so the controls are enabled again. The re-render
            // also shows any error set in the catch block.
            _isProcessing = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Controls the inline destructive-action confirmation.
    /// </summary>
    private bool _confirmRecreate;

    /// <summary>
    /// The first click makes no backend call. It only reveals the confirm and cancel buttons, and
    /// it clears old messages so a stale alert does not sit next to the confirmation.
    /// </summary>
    private void RequestKeyRecreation()
    {
        _confirmRecreate = true;
        _errorMessage = null;
        _successMessage = null;
    }

    /// <summary>
    /// Hides the confirmation buttons and brings back the fire button, leaving the messages as they
    /// are.
    /// </summary>
    private void CancelRecreate() => _confirmRecreate = false;

    /// <summary>
    /// Executes the key recreation operation, creating a brand new identity.
    /// </summary>
    private async Task RecreateKey()
    {
        // Unlike ImportKey, this does not check the mnemonic. The payload is sent as it stands,
        // whatever the textarea holds.
        _isProcessing = true;
        _errorMessage = null;
        _successMessage = null;
        StateHasChanged();

        try
        {
            // Uses the same RunAction and ParentFrame.Show path as ImportKey, but expects an
            // identity response.
            var response = await RunAction<MelneviaIdentityResponse>("RecreateKey", Payload);
            await ParentFrame.Show(response);
        }
        catch (Exception ex)
        {
            // Processing and re-rendering are handled by the finally block, as in ImportKey.
            _errorMessage = Application.Translator.Format("recreateKeyFailed_0", ex.Message);
        }
        finally
        {
            _isProcessing = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Cancels the operation and returns to settings view.
    /// </summary>
    private async Task Cancel()
    {
        // Calls the settings action without a payload and shows the returned settings in the
        // parent frame.
        var response = await RunAction<GetSettingsResponse>("GetSettings");
        await ParentFrame.Show(response);
    }
}
