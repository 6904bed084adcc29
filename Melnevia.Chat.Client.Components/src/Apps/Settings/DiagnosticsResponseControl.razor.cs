/*
 * Renders a DiagnosticsResponse as a two-column table of labelled values, followed by a
 * collapsible block that holds the whole payload as readable JSON. BuildRenderTree builds the
 * markup by hand and takes its rows from GetPayloadProperties. GetPayloadProperties fixes the row
 * order and turns booleans and blank strings into display text. When no payload is set, the table
 * body stays empty and the JSON block shows nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Client.Base.Abstractions;
using System.Collections.Generic;
using Melnevia.Chat.Common;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Base;

namespace Melnevia.Chat.Client.Components.Apps.Settings;

public class DiagnosticsResponseControl : BasePayloadControlThinClient<DiagnosticsResponse, SettingsApp>
{

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex justify-content-between m-0 p-0");
        builder.AddAttribute(2, "style", "max-height: 75%;");
        builder.AddAttribute(3, "id", "melneviaDialogControl");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "w-100 mx-auto h-100 m-2");
        builder.AddMarkupContent(6, "<h5>Diagnostics Response</h5>\r\n\r\n       \r\n            ");

        builder.OpenElement(7, "table");
        builder.AddAttribute(8, "class", "table table-sm table-striped table-borderless");
        builder.OpenElement(9, "tbody");

        // Sequence numbers inside the loop are constants, so each row reuses frames 10 to 16 and
        // the renderer compares rows by position.
        foreach (var (name, value) in GetPayloadProperties())
        {
            builder.OpenElement(10, "tr");

            builder.OpenElement(11, "th");
            builder.AddAttribute(12, "style", "width: 30%;");
            builder.AddContent(13, name);
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n                            ");

            builder.OpenElement(15, "td");
            // AddContent renders text, not markup, so a value such as "<empty>" appears literally.
            builder.AddContent(16, value);
            builder.CloseElement();

            builder.CloseElement();
        }

        // These two calls close tbody and then table; the closing calls must match the opens in
        // reverse order.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n     \r\n            ");

        builder.OpenElement(18, "details");
        builder.AddAttribute(19, "class", "mt-3");
        builder.AddMarkupContent(20, "<summary style=\"cursor: pointer;\">View raw JSON payload</summary>\r\n                ");

        builder.OpenElement(21, "pre");
        builder.AddAttribute(22, "class", "small text-muted mt-2");
        // A null payload gives null here, which renders no text inside the pre element.
        string? rawJson = Payload == null ? null : SerializationHelper.SerializeForHumans(Payload);
        builder.AddContent(23, rawJson);
        builder.CloseElement();

        // Closes details, then the inner and outer div, balancing the opens at sequence 18, 4 and
        // 0.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Yields one (label, value) pair per payload property in a fixed order, or nothing at all when
    /// Payload is null.
    /// </summary>
    private IEnumerable<(string Name, object Value)> GetPayloadProperties()
    {
        if (Payload == null)
            yield break;

        // The flag is shown as Yes or No rather than True or False.
        yield return ("ClientIsConnected", Payload.ClientIsConnected ? "Yes" : "No");
        // Null, empty or whitespace-only strings become "<empty>"; for example, a ClientState of "
        // " shows as <empty>.
        yield return ("ClientState", string.IsNullOrWhiteSpace(Payload.ClientState) ? "<empty>" : Payload.ClientState);
        yield return ("DeviceInfo", string.IsNullOrWhiteSpace(Payload.DeviceInfo) ? "<empty>" : Payload.DeviceInfo);
        yield return ("LocalStorageInfo", string.IsNullOrWhiteSpace(Payload.LocalStorageInfo) ? "<empty>" : Payload.LocalStorageInfo);
        yield return ("LogFilePath", string.IsNullOrWhiteSpace(Payload.LogFilePath) ? "<empty>" : Payload.LogFilePath);
        yield return ("MelneviaId", string.IsNullOrWhiteSpace(Payload.MelneviaId) ? "<empty>" : Payload.MelneviaId);
        yield return ("DeviceStorageInfo", string.IsNullOrWhiteSpace(Payload.DeviceStorageInfo) ? "<empty>" : Payload.DeviceStorageInfo);
        yield return ("ExeFilePath", string.IsNullOrWhiteSpace(Payload.ExeFilePath) ? "<empty>" : Payload.ExeFilePath);
    }
}
